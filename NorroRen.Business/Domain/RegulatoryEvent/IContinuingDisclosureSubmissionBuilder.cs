/*
 * Loads continuing disclosure submissions by id, with a separate public portal variant. It also
 * builds issuer and issue lists from cusip6 values and submitter securities, and the issuer
 * builders take a loadIssues flag.
 */
using NorroRen.BusinessModel.Model;
using System.Collections.Generic;
using NorroRen.BusinessModel.Model.Search;

namespace NorroRen.Business.Domain.RegulatoryEvent
{
    public interface IContinuingDisclosureSubmissionBuilder
    {
        ContinuingDisclosureSubmission GetSubmissionBySubmissionId(string submissionId);

        ContinuingDisclosureSubmission GetSubmissionBySubmissionIdForPublicPortal(string submissionId);

        List<Issuer> BuildIssuers(IEnumerable<string> uniqueCusip6List, List<SubmitterSecurity> uniqueSubmitterSecurities, bool loadIssues);

        List<Issue> BuildIssueListByCusip6(string cusip6);

        List<Issuer> GetSelectedIssuersFromCDSubmission(List<SubmitterSecurity> uniqueSecurities, bool loadIssues);

        /// <summary>
        /// Each inner SortedList keeps its entries ordered by key.
        /// </summary>
        Dictionary<string, SortedList<string, string>> GetAllDisclosureCategories(); 
    }
}
