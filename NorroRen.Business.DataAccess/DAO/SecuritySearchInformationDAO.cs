/*
 * Builds SecuritySearchInformation rows for search by either a nine-character or a six-character
 * cusip. The cusip9 search goes through SecurityDAO.GetSecurity and copies fields from the
 * Security and its Issue, giving zero or one row. The cusip6 search goes through
 * IssueDAO.GetIssuerIssuesByCusip6 and gives one row per issue found.
 */
using System.Collections.Generic;
using NorroRen.Business.DataAccess.DAO;
using NorroRen.BusinessModel.Model;
using NorroRen.BusinessModel.Model.Search;

namespace NorroRen.Business.DataAccess.DAO
{
    public class SecuritySearchInformationDAO
    {
        public List<SecuritySearchInformation> GetSIByCusip9(string cusip9)
        {
            var listtmp = new List<SecuritySearchInformation>();
            // Uses the parameterless constructor, so the DAO gets its own new FeatureSetSwitch.
            SecurityDAO securityDAO = new SecurityDAO();
            var secInfo = securityDAO.GetSecurity(cusip9);
            // A cusip with no joined row yields an empty list rather than null.
            if (secInfo != null)
            {
                SecuritySearchInformation si = new SecuritySearchInformation
                {
                    Cusip9 = secInfo.Cusip9,
                    IssuerName = secInfo.Issue.IssuerName,
                    IssueName = secInfo.Issue.IssueName,
                    MaturityDate = secInfo.MaturityDate,
                    DatedDate = secInfo.Issue.DatedDate,
                    IssueHash = secInfo.Issue.IssueHashId,
                    IssueId = secInfo.Issue.IssueId,
                };
                listtmp.Add(si);
            }
            return listtmp;
        }

        /// <summary>
        /// Rows built here carry Source and Cusip6 but no Cusip9 or MaturityDate, because they
        /// describe issues rather than individual securities.
        /// </summary>
        public List<SecuritySearchInformation> GetSIByCusip6(string cusip6)
        {
            var listtmp = new List<SecuritySearchInformation>();
            var secIssueList = IssueDAO.GetIssuerIssuesByCusip6(cusip6);
            foreach (Issue sec in secIssueList)
            {
                SecuritySearchInformation si = new SecuritySearchInformation
                {
                    Source = sec.Source,
                    IssuerName = sec.IssuerName,
                    Cusip6 = sec.Cusip6,
                    IssueName = sec.IssueName,
                    IssueId = sec.IssueId,
                    IssueHash = sec.IssueHashId,
                    DatedDate = sec.DatedDate
                };
                listtmp.Add(si);
            }
            return listtmp;
        }
    }
}
