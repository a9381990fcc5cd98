/*
 * Builds Issue objects from an issue id, an issue hash id or a CUSIP9, filling in submitter
 * securities, security master fields, state and DSA descriptions. It also passes date-range
 * searches straight through to DAO calls. The CUSIP9 lookups first resolve an id, then call
 * GetIssueDetailByIssueIdOrIssueHashId, which picks the id path or the hash path using
 * CustomComparer.IsIssueHashId. Only the two injected DAOs are held as state; other DAOs are
 * static calls or are created on the spot. PopulateSecurityMasterFields needs SubmitterSecurities
 * set first, and it always ends by deriving the state through PopulateStateFromCSB.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using NorroRen.Business.DataAccess.DAO;
using NorroRen.Business.DataAccess.DTO;
using NorroRen.Business.Utility;
using NorroRen.BusinessModel.Model;
using NorroRen.BusinessModel.Model.PreSale;
using NorroRen.BusinessModel.Model.Search;

namespace NorroRen.Business.DataAccess.Domain
{
    /// <summary>
    /// Holds no per-issue state, so one instance can serve many lookups; every method either
    /// returns a new Issue or changes the one passed in.
    /// </summary>
    public class IssueDetailBuilder : IIssueDetailBuilder
    {
        /// <summary>
        /// Supplies submitter securities for the id-based paths; the hash path and the partial path
        /// do not use it.
        /// </summary>
        private readonly ISubmitterSecurityDAO _submitterSecurityDao;
        private readonly IDsaSearchPpDao _dsaSearchPpDao;

        /// <summary>
        /// Takes the two DAOs so callers can pass in other implementations; neither argument is
        /// checked for null.
        /// </summary>
        public IssueDetailBuilder(ISubmitterSecurityDAO submitterSecurityDao, IDsaSearchPpDao dsaSearchPpDao)
        {
            _submitterSecurityDao = submitterSecurityDao;
            _dsaSearchPpDao = dsaSearchPpDao;
        }



        /// <summary>
        /// Chains to the main constructor with the default DAO implementations.
        /// </summary>
        [ExcludeFromCodeCoverage]
        public IssueDetailBuilder() : this(new SubmitterSecurityDAO(), new DsaSearchPpDao())
        {
        }
        /// <summary>
        /// A null issue is ignored. The out list of plain securities is thrown away here, so only
        /// SubmitterSecurities is set before the security master merge.
        /// </summary>
        public void PopulateSubmitterSecuritiesForSubmittedIssue(Issue issue)
        {
            if (issue != null)
            {
                List<Security> securities;
                issue.SubmitterSecurities = _submitterSecurityDao
                    .GetSubmitterSecuritiesByTransactionIdAndIssueId(issue.TransactionId, issue.IssueId,
                        out securities);
                PopulateSecurityMasterFields(issue);
            } 
        }

        /// <summary>
        /// Unlike the method above, this dereferences issue without a null check, and it skips the
        /// security master merge. Only the state is derived from the first submitted security.
        /// </summary>
        public void PopulateSubmitterSecuritiesFromSubmissionOnly(Issue issue)
        {
            List<Security> securities;
            issue.SubmitterSecurities = _submitterSecurityDao
                .GetSubmitterSecuritiesByTransactionIdAndIssueId(issue.TransactionId, issue.IssueId, out securities);
            
            PopulateStateFromCSB(issue);
        }

        /// <summary>
        /// Runs only for CUSIP9 issues that have at least one submitter security. The first
        /// security's Cusip6 selects the issuer, and issue.State is replaced only when that issuer
        /// has a non-empty State; otherwise the existing value is kept. SubmitterSecurities must
        /// not be null.
        /// </summary>
        private static void PopulateStateFromCSB(Issue issue)
        {
            if (issue.SecurityType == "CUSIP9" && issue.SubmitterSecurities.Count > 0)
            {
                var issuer =  new IssuerDAO().GetIssuerFromSecurityMaster(issue.SubmitterSecurities[0].Security.Cusip6);

                if (issuer != null && !string.IsNullOrEmpty(issuer.State))
                {
                    issue.State = issuer.State;
                }
            }
        }

        /// <summary>
        /// Gets the latest Issue by Issue Id from Submission DB
        /// This method takes Issue ID as input. If the Input is hash value of an Issue Description, 
        /// calls the underlying method GetIssueDetailByIssueHashId to retrieve issue details. 
        /// else, the issueDetails will be retrieved by GetLatestSubmittedIssueByIssueId.
        /// </summary>
        /// <param name="id">Issue Id - input</param>
        /// <param name="loadSubmitterSecurities"></param>
        /// <returns>Latest Issue </returns>
        public Issue GetIssueDetailByIssueIdOrIssueHashId(string id, bool loadSubmitterSecurities)
        {
            Issue theResult;

            // The whole branch depends on the form of id, so a malformed hash that this check
            // rejects is looked up as a plain issue id.
            bool isIssueHashId = CustomComparer.IsIssueHashId(id);




            if (isIssueHashId)
            {
                theResult = GetIssueDetailByIssueHashId(id, loadSubmitterSecurities);
            }
            else
            {
                // Id path: the latest submitted version of the issue, or null when none exists.
                theResult = IssueDAO.GetLatestSubmittedIssueByIssueId(id);

                if (theResult != null)
                {
                    List<Security> securities;
                    // The out parameter also returns the plain Security list, which is stored on
                    // the issue further down whatever the security type.
                    theResult.SubmitterSecurities = _submitterSecurityDao.GetSubmitterSecuritiesByTransactionIdAndIssueId(theResult.TransactionId, theResult.IssueId, out securities);                    
                    // On this path, loadSubmitterSecurities does not decide whether submitter
                    // securities load, since they always do. It only decides whether CUSIP9 issues
                    // are merged with security master data.
                    if (theResult.SecurityType == "CUSIP9")
                    {
                        if (loadSubmitterSecurities)
                            PopulateSecurityMasterFields(theResult);
                    }
                    theResult.Securities = securities;
                }
                
            }

            // DSA fields are added on both paths, but only when an issue was found.
            if (theResult != null)
            {
                {
                    // The DSA lookup uses the caller's original id, which is a hash on one path
                    // and an issue id on the other.
                    DsaIssueInfo dsaSearchOutput = _dsaSearchPpDao.GetDsaDesc(id);

                    theResult.DsaIssueDesc = dsaSearchOutput.IssueDesc;
                    theResult.DsaSecondaryIssueDesc = dsaSearchOutput.SecondaryIssueDesc;
                    theResult.DsaIssueType = dsaSearchOutput.IssueType;
                    theResult.DsaState = dsaSearchOutput.State;
                    theResult.DsaShortIssueDesc = dsaSearchOutput.ShortIssueDesc;
                }
            }

            return theResult;
        }

        /// <summary>
        /// Explicit interface implementations forward to the static methods of the same name, so
        /// callers using the interface and callers using the class get the same DAO results.
        /// </summary>
        List<Issue> IIssueDetailBuilder.GetAllNewIssues(SearchCriteriaFormBase criteria)
        {
            return GetAllNewIssues(criteria);
        }

        List<Issue> IIssueDetailBuilder.GetOSIssuesByDateRange(SearchCriteriaFormBase criteria)
        {
            return GetOSIssuesByDateRange(criteria);
        }

        /// <summary>
        /// Calls the DAO directly rather than the static GetARIssuesByDateRange, which makes the
        /// same call.
        /// </summary>
        List<Issue> IIssueDetailBuilder.GetARIssuesByDateRange(SearchCriteriaFormBase criteria)
        {
            List<Issue> issues = IssueDAO.GetARIssuesForDateRange(criteria);
            return issues;
        }

        /// <summary>
        /// Gets the Issue by IssueHashId
        /// This Method will get the Issue detail when the input is issue description. 
        /// </summary>
        /// <param name="id"></param>
        /// <param name="loadSubmitterSecurities"></param>
        /// <returns></returns>
        internal static Issue GetIssueDetailByIssueHashId(string id, bool loadSubmitterSecurities)
        {
            // Hash path: this is static and uses SecurityDAO instead of the injected DAO. It does
            // no security master merge and no state lookup.
            Issue issue = IssueDAO.GetIssueByIssueHashId(id);

            if (issue != null)
            {
                // When false, the issue comes back with whatever SubmitterSecurities and
                // Securities the DAO gave it.
                if (loadSubmitterSecurities)
                {
                    List<Security> securities;
                    issue.SubmitterSecurities =
                        new SecurityDAO().GetSubmitterSecuritiesByIssueHashId(issue.IssueHashId, out securities);
                    foreach (SubmitterSecurity submitterSecurity in issue.SubmitterSecurities)
                    {
                        // The rate type is compared with "Z" ignoring case. Matching securities
                        // have MaturityPrincipalAmount cleared to null before the issue is
                        // returned.
                        if (submitterSecurity.Security.InterestRateType.Equals("Z",
                            System.StringComparison.InvariantCultureIgnoreCase))
                        {
                            submitterSecurity.Security.MaturityPrincipalAmount = null;
                        }
                    }
                    issue.Securities = securities;

                }
            }
            

            return issue;
        }

        /// <summary>
        /// Same as the id path with loading on, but it uses the static SubmitterSecurityDAO query
        /// and adds no DSA fields.
        /// </summary>
        public Issue GetIssueDetailByIssueIdWithPartialSecurityMasterData(string id)
        {
            Issue theResult = IssueDAO.GetLatestSubmittedIssueByIssueId(id);

            if (theResult != null)
            {
                List<Security> securities;
                theResult.SubmitterSecurities =
                    SubmitterSecurityDAO.GetSubmitterSecuritiesWithSecurityMasterData(theResult.TransactionId,
                        theResult.IssueId, out securities);
                if (theResult.SecurityType == "CUSIP9")
                {
                    PopulateSecurityMasterFields(theResult);
                }
                theResult.Securities = securities;
            }

            return theResult;
        }

        /// <summary>
        /// Defaults to loading and merging submitter securities.
        /// </summary>
        public Issue GetIssueDetailByIssueIdOrIssueHashId(string id)
        {
            return GetIssueDetailByIssueIdOrIssueHashId(id, true);
        }

        /// <summary>
        /// Compares every submitted security with every security master DTO for the issue. Any DTO
        /// whose Cusip exactly equals (case-sensitive) a non-empty Cusip9 is merged into that
        /// security. Submitted securities with an empty Cusip9 are left as they are. If several
        /// DTOs match one security, each is merged in turn.
        /// </summary>
        private static void PopulateSecurityMasterFields(Issue issueToMerge)
        {

            var securityIssueDtos = SecurityDAO.GetSecurityIssueDTOsFromSecurityMasterByIssueId(issueToMerge.IssueId);
            // find the right netSecurities to merge together and merge them
            foreach (SubmitterSecurity submittedSec in issueToMerge.SubmitterSecurities)
            {
                foreach (var sdto in securityIssueDtos)
                {

                        if (!string.IsNullOrEmpty(submittedSec.Security.Cusip9) &&
                            sdto.Cusip.Equals(submittedSec.Security.Cusip9))
                        {
                            IssueSecurityTreeMapper.MergeSubmittedSecurityWithSecurityMaster(submittedSec.Security, sdto);
 
                        }
                }

            }

            // The state is derived after the merge, so it uses the first submitted security's
            // Cusip6 as it stands after merging.
            PopulateStateFromCSB(issueToMerge);
        }
        
        /// <summary>
        /// Gets the list of OS issues within given date range
        /// </summary>
        /// <param name="criteria">Send the search start date and end date by setting the member variables</param>
        /// <returns></returns>
        public static List<Issue> GetOSIssuesByDateRange(SearchCriteriaFormBase criteria)
        {
            // Passes the criteria's date range straight to the DAO; no filtering is done here.
            List<Issue> issues = IssueDAO.GetOSIssuesForDateRange(criteria);
            return issues;
        }

        /// <summary>
        /// Gets the issues within given date range from ManageIssues
        /// </summary>
        /// <param name="criteria">Send the search start date and end date by setting the member variables</param>
        /// <returns>List of issues</returns>
        public static List<Issue> GetARIssuesByDateRange(SearchCriteriaFormBase criteria)
        {
            // Same DAO call as the interface method above.
            List<Issue> issues = IssueDAO.GetARIssuesForDateRange(criteria);

            return issues;
        }

        /// <summary>
        /// Gets the new issues within over date range
        /// </summary>
        /// <param name="criteria">Send the search start date and end date by setting the member variables</param>
        /// <returns></returns>
        public static List<Issue> GetAllNewIssues(SearchCriteriaFormBase criteria)
        {
            // New issues are selected by settle date within the criteria's range.
            return IssueDAO.GetNewIssuesBySettleDate(criteria);
        }

        /// <summary>
        /// Get the rollup issue for CUSIP9
        /// </summary>
        /// <param name="cusip"></param>
        /// <returns></returns>
        public Issue GetRollupIssueByCusip9(string cusip)
        {
            // Returns null when no security matches the cusip. Otherwise it loads the issue behind
            // that security's IssueHashId, with submitter securities and DSA fields.
            Security security = new SecurityDAO().GetSecurity(cusip);
            Issue theRollupIssue = null;

            if (security != null)
            {
                theRollupIssue = GetIssueDetailByIssueIdOrIssueHashId(security.Issue.IssueHashId);
            }

            return theRollupIssue;
        }

        /// <summary>
        /// Gets the issue details of a give cusup9
        /// </summary>
        /// <param name="cusip"></param>
        /// <returns></returns>
        public Issue GetIssueDetailsByCusip9(string cusip)
        {
            // One row that joins submission data with security master data for the cusip; null
            // means nothing is found and null is returned.
            SecurityIssueDTO securityIssueDto = SecurityDAO.GetSecurityIssueDTOFromSubmissionAndSMJoin(cusip);
            Issue theIssue = null;

            if (securityIssueDto != null)
            {
                // For example, IssueId "" with a valid hash goes straight to the hash path.
                // IssueId "" with an unrecognised hash takes the else branch, looks up the empty
                // id, then falls back to the hash if it is non-empty.
                if (string.IsNullOrEmpty(securityIssueDto.IssueId) && CustomComparer.IsIssueHashId(securityIssueDto.IssueHash))
                {
                    theIssue = GetIssueDetailByIssueIdOrIssueHashId(securityIssueDto.IssueHash);
                }
                else
                {
                    theIssue = GetIssueDetailByIssueIdOrIssueHashId(securityIssueDto.IssueId);
                    // When both ids are present, the issue id is tried first and the hash is used
                    // only when that finds nothing.
                    if(theIssue==null && !string.IsNullOrEmpty(securityIssueDto.IssueHash))
                    {
                        theIssue = GetIssueDetailByIssueIdOrIssueHashId(securityIssueDto.IssueHash);
                    }
                }
            }

            return theIssue;
        }

        /// <summary>
        /// Gets the shortest possible maturity description from the different cusip9 in an issue
        /// </summary>
        /// <param name="issue"></param>
        /// <returns></returns>
        public string GetShortestSecurityDescFromAnyCusip(Issue issue)
        {
            // Picks the shortest non-empty maturity description; between descriptions of equal
            // length, the one with the earlier MaturityDate wins.
            if (issue.SubmitterSecurities != null && issue.SubmitterSecurities.Count > 0)
            {

                // The first security that has a description is the starting candidate. With
                // descriptions "2030", "2029" (earlier date) and "Serial", "2029" replaces "2030"
                // on the date tie-break, and "Serial" is longer, so "2029" is returned.
                SubmitterSecurity security = issue.SubmitterSecurities.Find(s => !string.IsNullOrEmpty(s.Security.MaturityDescription));

                // Null when no security has a description, just as when the list is null or empty.
                if (security == null) return null;

                foreach (SubmitterSecurity issueSecurity in issue.SubmitterSecurities)
                {
                    if (issueSecurity.Security != null && !string.IsNullOrEmpty(issueSecurity.Security.MaturityDescription))
                    {
                        if (issueSecurity.Security.MaturityDescription.Length == security.Security.MaturityDescription.Length)
                        {
                            if (issueSecurity.Security.MaturityDate < security.Security.MaturityDate)
                            {
                                //shortest time period
                                security = issueSecurity;
                            }
                        }
                        else if (issueSecurity.Security.MaturityDescription.Length < security.Security.MaturityDescription.Length
                            && issueSecurity.Security.MaturityDescription != string.Empty)
                        {
                            security = issueSecurity;
                        }
                    }
                }

                return security.Security.MaturityDescription;
            }

            return null;
        }

        public static List<PreSaleCatalog> GetPSIssuesByDateRange(SearchCriteriaFormBase criteria)
        {
            // Pre-sale flow for the criteria's range, passed through unchanged.
            List<PreSaleCatalog> preSaleCatalogs = PreSaleSubmissionDAO.GetPreSaleFlow(criteria);

            return preSaleCatalogs;
        }

        /// <summary>
        /// Instance variant for the MVC search form, which calls the DAO's MVC query.
        /// </summary>
        public List<PreSaleCatalog> GetPSIssuesByDateRangeMVC(PreSaleSearchCriteriaForm criteria)
        {
            List<PreSaleCatalog> preSaleCatalogs = PreSaleSubmissionDAO.GetPreSaleFlowMVC(criteria);

            return preSaleCatalogs;
        }
    }
}
