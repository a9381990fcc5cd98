/*
 * Pairs an optional G32 security detail with a list of financial reporting details and an optional
 * declaration flag. ReportType, HasG32 and HasFR look only at these three members to report what
 * the object holds. The constructor creates an empty list so their Count checks work on a new
 * object.
 */
using System;
using System.Collections.Generic;
using System.Web;

namespace NorroRen.BusinessModel.Model
{
    [Serializable]
    public class G32AndFinancialReportingSecurityDetail
    {
        public G32AndFinancialReportingSecurityDetail()
        {
            FinancialReportingSecurityDetail = new List<FinancialReportingSecurityDetail>();
        }

        public G32SecurityDetail G32SecurityDetail { get; set; }

        public List<FinancialReportingSecurityDetail> FinancialReportingSecurityDetail { get; set; }

        public bool? G32DeclarationFlag { get; set; }

        /// <summary>
        /// The branches are checked in order: both present gives BOTH, and only the list gives
        /// FINANCIAL_REPORTING. Only the G32 detail gives G32_DISCLOSURE. With neither, a flag set
        /// to true or false gives NO_G32_INFORMATION, and a null flag gives NONE. The list must be
        /// non-null.
        /// </summary>
        public string ReportType
        {
            get
            {
                bool hasG32 = G32SecurityDetail != null;
                bool hasFR = FinancialReportingSecurityDetail.Count>0;
                bool hasG32Acknowledgement = G32DeclarationFlag!=null;

                if(hasG32 && hasFR)
                {
                     return "BOTH";
                }
                else if(!hasG32 && hasFR)
                {
                   return "FINANCIAL_REPORTING";
                }
                else if(hasG32)
                {
                    return "G32_DISCLOSURE";
                }
                else if( hasG32Acknowledgement)
                {
                    return "NO_G32_INFORMATION";
                }
                else
                {
                    return "NONE";    
                }

            }
        }

        public Boolean HasG32
        {
            get { return G32SecurityDetail != null; }
        }

        public Boolean HasFR
        {
            get { return FinancialReportingSecurityDetail.Count > 0; }
        }
    }
}
