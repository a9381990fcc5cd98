/*
 * Builds the issuer, issue and security tree for one transaction from two CDSubmissionDAO reads.
 * Rows are grouped into issues. Each issue is filled from its first row, with its securities
 * sorted by CUSIP9. Issues are then attached to issuers whose Cusip6 matches the first six
 * characters of the issue's first CUSIP9.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using NorroRen.Business.DataAccess.DAO;
using NorroRen.BusinessModel.Model;

namespace NorroRen.Business.Domain
{
    public class CDSubmissionLoader
    {
        private readonly ICDSubmissionDAO _cdSubmissionDao;
        public CDSubmissionLoader(ICDSubmissionDAO cdSubmissionDao)
        {
            _cdSubmissionDao = cdSubmissionDao;
        }
        [ExcludeFromCodeCoverage]
        public CDSubmissionLoader()
            : this(new CDSubmissionDAO())
        { }


        public List<BusinessModel.Model.Issuer> GetIssuerTree(string transactionId)
        {
            var issuers = _cdSubmissionDao.GetIssuers(transactionId);
            var securitiesAndIssues = _cdSubmissionDao.GetSecuritiesAndIssues(transactionId);

            // Rows group by IssueId, and the hash joins the key only when IssueId is null or
            // empty. Rows without an id therefore split by IssueHash, while rows sharing an id
            // stay together whatever their hashes.
            var issueGroups = securitiesAndIssues.GroupBy(sai => new { sai.IssueId, IssueHash = string.IsNullOrEmpty(sai.IssueId) ? sai.IssueHash : null}, sai => sai)
                .Select(g => new {g.Key.IssueId, g.Key.IssueHash, SAI = g.ToList()})
                .ToList();

            var issues = new List<BusinessModel.Model.Issue>();
            issueGroups.ForEach(ig =>
            {
                // GroupBy never yields an empty group, so First cannot fail. Issue-level fields
                // come from the first row in DAO order, not in the sorted order.
                var tmpGroup = ig.SAI.First();

                var newIssue = new BusinessModel.Model.Issue
                {
                    IssueId = ig.IssueId,
                    IssueHashId = ig.IssueHash,
                    Cusip6 = tmpGroup.Cusip9.Substring(0, 6),
                    LegalIssueDescription = tmpGroup.LegalIssueDescription,
                    IssueName = tmpGroup.IssueDescription,
                    DatedDate = tmpGroup.IssueDatedDate,
                    InitialMaturityDate = tmpGroup.FirstMaturityDate,
                    FinalMaturityDate = tmpGroup.LastMaturityDate
                };
                var sec = ig.SAI
                    .OrderBy(sai => sai.Cusip9)
                    .Select(sai => new SubmitterSecurity
                    {
                        Security = new Security
                        {
                            Cusip6 = sai.Cusip9.Substring(0, 6),
                            Cusip9 = sai.Cusip9,
                            MaturityDate = sai.MaturityDate,
                            InterestRate = sai.InterestRate != null ? (double?) sai.InterestRate : null,
                            MaturityPrincipalAmount = sai.MaturityPrincipalAmount
                        },
                        SelectedForContinuingDisclosure = true
                    })
                    .ToList();
                newIssue.SubmitterSecurities = sec;
                
                issues.Add(newIssue);
            });

            issuers.ForEach(issr =>
            {
                // An issue whose Cusip6 matches no issuer is left out of the result.
                issr.IssueList = issues.Where(i => i.Cusip6 == issr.Cusip6)
                    .OrderBy(i => i.LegalIssueNameOrIssueName)
                    .ToList();
            });
            
            // Issuers are returned in a new list ordered by Cusip6, with each IssueList already
            // set in place.
            return issuers.OrderBy(issr => issr.Cusip6).ToList();
        }
    }
}
