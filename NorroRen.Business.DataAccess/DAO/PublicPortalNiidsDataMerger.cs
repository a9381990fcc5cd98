/*
 * Fills missing issue dates and security offering values from records fetched through the two
 * DAOs. The single-issue merge looks up records by each security's Cusip9 with the value 300. It
 * copies award and first-execution times from the record with the latest maturity into empty issue
 * fields, then writes offering price and yield onto matching securities. The list merge fills the
 * same two issue times from issue records keyed by IssueId, and the security merge repeats the
 * per-security step for one security.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using NorroRen.Business.DataAccess.DTO;
using NorroRen.BusinessModel.Model;

namespace NorroRen.Business.DataAccess.DAO
{
    public class PublicPortalNiidsDataMerger
    {
        private readonly ISecurityDAO _securityDao;
        private readonly IIssueDAO _issueDao;

        public PublicPortalNiidsDataMerger(ISecurityDAO securityDao, IIssueDAO issueDao)
        {
            _securityDao = securityDao;
            _issueDao = issueDao;
        }

        /// <summary>
        /// Builds concrete SecurityDAO and IssueDAO instances; the other constructor takes them as
        /// arguments.
        /// </summary>
        [ExcludeFromCodeCoverage]
        public PublicPortalNiidsDataMerger() : this(securityDao: new SecurityDAO(), issueDao: new IssueDAO())
        {
        }

        public void Merge(Issue issue)
        {
            var issueCusips = issue.Securities.Select(s => s.Cusip9).ToList();
            var niidSecurities = _securityDao.GetNiidsSecuritiesWithoutNiidsRollup(issueCusips, 300);

            // If no records come back, the issue and its securities are left unchanged.
            if (niidSecurities.Count == 0)
                return;

            // Issue-level times come from the latest-maturing record only; for maturities of 5 and
            // 10 years out, the 10-year record is used.
            var niidLatestSecurity = niidSecurities.OrderByDescending(n => n.MaturityDate).FirstOrDefault();

            if (niidLatestSecurity != null)
                UpdateIssue(issue, niidLatestSecurity);

            // Keeps only the Cusip9 values of returned records that match a security in this
            // issue.
            var inNiidsInIssue = niidSecurities.Where(n => issue.Securities.Select(s => s.Cusip9).Contains(n.Cusip9))
                .Select(n => n.Cusip9).ToList();

            foreach (var security in issue.Securities.Where(s => inNiidsInIssue.Contains(s.Cusip9)))
            {
                // Securities in submission that already hold a Niids price or yield, or a price
                // taken from the submission, are left as they are.
                if (security.InSubmission &&
                    (security.NiidsInitialOfferingPrice.HasValue ||
                     security.NiidsInitialOfferingYield.HasValue ||
                     (security.InitialOfferingPrice.HasValue && security.InitialOfferingPriceFromSub)))
                {
                    continue;
                }

                // Single throws if the lookup returned more than one record with this Cusip9.
                UpdateSecurity(security, niidSecurities.Single(n => n.Cusip9 == security.Cusip9));
            }
        }

        public void Merge(List<Issue> issues)
        {
            // Only issues missing one or both times are looked up, so issues with both set cost no
            // DAO call.
            List<Issue> issuesWithEmptyBidSpecs = issues
                .Where(i => i.FormalAwardDateTime == null || i.FirstExecutionDateTime == null)
                .Select(i => i).ToList();

            if (issuesWithEmptyBidSpecs.Count == 0) return;

            List<NiidsIssueData> niidIssueData = _issueDao.GetNiidsData(issuesWithEmptyBidSpecs.Select(i => i.IssueId)
                .ToList());

            if (niidIssueData.Count == 0) return;

            issuesWithEmptyBidSpecs.ForEach(
                delegate(Issue i)
                {
                    NiidsIssueData niidsIssueData = niidIssueData.FirstOrDefault(ni => ni.IssueId == i.IssueId);
                    if (niidsIssueData != null)
                    {
                        // The null-coalescing keeps any value already present and fills only the
                        // empty field.
                        i.FormalAwardDateTime = i.FormalAwardDateTime ?? niidsIssueData.FormalAwardDateTime;
                        i.FirstExecutionDateTime = i.FirstExecutionDateTime ?? niidsIssueData.FirstTradeExecDateTime;
                    }
                });
        }

        private void UpdateIssue(Issue issue, PPNiidsDataDTO n)
        {
            if (issue.FormalAwardDateTime == null)
                issue.FormalAwardDateTime = n.FormalAwardDateTime;

            if (issue.FirstExecutionDateTime == null)
                issue.FirstExecutionDateTime = n.FirstTradeExecDateTime;
        }

        private void UpdateSecurity(Security s, PPNiidsDataDTO n)
        {
            // Each value becomes a float, or null when the record has none, so an earlier Niids
            // value can be overwritten with null.
            s.NiidsInitialOfferingPrice = n.InitialOfferingPricePercent == null
                ? (float?) null
                : (float) n.InitialOfferingPricePercent.GetValueOrDefault();
            s.NiidsInitialOfferingYield = n.InitialOfferingYield == null
                ? (float?) null
                : (float) n.InitialOfferingYield.GetValueOrDefault();

            // InitialOfferingPrice is cleared only when the record supplies a price or a yield; if
            // both are null, it is kept.
            if (n.InitialOfferingPricePercent != null || n.InitialOfferingYield != null)
            {
                s.InitialOfferingPrice = null;
            }
        }

        public void Merge(Security security)
        {
            // Applies the same skip rule as the issue merge before any lookup is made.
            if (security.InSubmission &&
                (security.NiidsInitialOfferingPrice.HasValue ||
                 security.NiidsInitialOfferingYield.HasValue ||
                 (security.InitialOfferingPrice.HasValue && security.InitialOfferingPriceFromSub)))
            {
                return;
            }

            // Looks up the single Cusip9 and uses only the first returned record, if any.
            var niidSecurity = _securityDao.GetNiidsSecuritiesWithoutNiidsRollup(new List<string>
            {
                security.Cusip9
            }, 300).FirstOrDefault();

            if (niidSecurity != null)
                UpdateSecurity(security, niidSecurity);
        }
    }
}
