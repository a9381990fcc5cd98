/*
 * Carries one financial-reporting detail record: transaction and submission ids, last update stamp
 * and user, report type, status and description. It also holds undertaking info for the issuer and
 * for any number of obligated persons.
 */
using System;
using System.Collections.Generic;

namespace NorroRen.BusinessModel.Model
{
    [Serializable]
    public class G32SecurityDetail : IG32FinancialReportingDetail
    {
        /// <summary>
        /// The obligated-person list starts empty rather than null, while the issuer entry stays
        /// null until assigned.
        /// </summary>
        public G32SecurityDetail() 
        {
            G32ObligatedPersonCdUndertakingInfo = new List<CDUndertakingInfo>();
        }

        public string TransactionId { get; set; }

        public string SubmissionId { get; set; }

        public DateTime? UpdateDate { get; set; }

        public string UpdateUser { get; set; }

        public string ReportType { get; set; }

        public string FRSubmissionStatus { get; set; }

        public string FRDisclosureDescription { get; set; }

        public CDUndertakingInfo G32IssuerCdUndertakingInfo { get; set; }
        public List<CDUndertakingInfo> G32ObligatedPersonCdUndertakingInfo { get; set; }

    }
}
