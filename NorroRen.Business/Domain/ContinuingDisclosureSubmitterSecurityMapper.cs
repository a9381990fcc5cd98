/*
 * Collects submitter securities from the nested issuer and issue lists of a continuing disclosure
 * submission and reduces them to one entry per Cusip9 value. The instance method gathers from four
 * sources, and the modified-group method gathers from a caller-supplied issuer list plus the
 * user-added securities. Both then hand the combined list to the SubmitterSecurity overload of
 * GetUniqueSecuritiesFromSecurityList. Each deduplicating overload keys a dictionary by CUSIP and
 * assigns through the indexer, so a later entry with the same key replaces an earlier one. The
 * Security and SecurityIssueDTO overloads apply the same rule to their own types.
 */
using NorroRen.Business.DataAccess.DTO;
using NorroRen.BusinessModel.Model;
using System.Collections.Generic;
using System.Linq;

namespace NorroRen.Business.Domain
{
    public class ContinuingDisclosureSubmitterSecurityMapper : IContinuingDisclosureSubmitterSecurityMapper
    {
        /// <summary>
        /// Grab the submitter securities from the issue, security grouping and user added submitter securities.
        /// </summary>
        /// <param name="submission"></param>
        /// <returns></returns>
        public List<SubmitterSecurity> GetUniqueSecuritiesFromContinuingDisclosureSubmission(ContinuingDisclosureSubmission submission)
        {
            // The list may hold the same CUSIP more than once; duplicates are removed only in the
            // final call.
            var list = new List<SubmitterSecurity>();

            //Get the securities from the Issues
            foreach (var issuer in submission.Issuers)
            {
                foreach (var issue in issuer.IssueList)
                {
                    foreach (var subSec in issue.SubmitterSecurities)
                    {
                        // Only issue securities flagged SelectedForContinuingDisclosure are
                        // collected; unflagged ones are skipped in every issuer source.
                        if (subSec.SelectedForContinuingDisclosure)
                        {
                            list.Add(subSec);
                        }
                    }
                }
            }

            //Retrieve from SecurityGrouping  
            foreach (var grouping in submission.SecurityGroupings)
            {
                foreach (var issuer in grouping.Issuers)
                {
                    foreach (var issue in issuer.IssueList)
                    {
                        foreach (var subSec in issue.SubmitterSecurities)
                        {
                            if (subSec.SelectedForContinuingDisclosure)
                            {
                                list.Add(subSec);
                            }
                        }
                    }
                }
            }

            //Get user added securities
            if (submission.UserAddedSubmitterSecurities != null)
            {
                // User-added securities are taken as they are, without checking the selection
                // flag.
                foreach (var subSec in submission.UserAddedSubmitterSecurities)
                {
                    list.Add(subSec);
                }
            }

            //Get associated issuer securities
            if (submission.AssociatedIssuers != null)
            {
                foreach (var associatedIssuer in submission.AssociatedIssuers)
                {
                    foreach (var issue in associatedIssuer.IssueList)
                    {
                        foreach (var subSec in issue.SubmitterSecurities)
                        {
                            if (subSec.SelectedForContinuingDisclosure)
                            {
                                list.Add(subSec);
                            }
                        }
                    }
                }
            }

            // Sources are appended in this order: issuers, groupings, user-added, then associated
            // issuers, and the last occurrence of a Cusip9 wins. Example: if an issue security and
            // a user-added security share Cusip9 X, the result holds the user-added object for X.
            return GetUniqueSecuritiesFromSecurityList(list);
        }


        /// <summary>
        /// Retrieve the Issued Securities from a Modified Security Grouping only
        /// </summary>
        /// <param name="issuers"></param>
        /// <param name="submission"></param>
        /// <returns></returns>
        public static List<SubmitterSecurity> GetUniqueSecuritiesFromModifiedGroup(List<Issuer> issuers, ContinuingDisclosureSubmission submission)
        {
            // The submission's own Issuers, SecurityGroupings and AssociatedIssuers are ignored
            // here; only the passed issuers and the submission's user-added securities are read.
            var list = new List<SubmitterSecurity>();

            //Get the securities from the Issues
            foreach (var issuer in issuers)
            {
                foreach (var issue in issuer.IssueList)
                {
                    foreach (var subSec in issue.SubmitterSecurities)
                    {
                        if (subSec.SelectedForContinuingDisclosure)
                        {
                            list.Add(subSec);
                        }
                    }
                }
            }

            //Get user added securities
            if (submission.UserAddedSubmitterSecurities != null)
            {
                foreach (var subSec in submission.UserAddedSubmitterSecurities)
                {
                    list.Add(subSec);
                }
            }
            
            return GetUniqueSecuritiesFromSecurityList(list);
        }
        /// <summary>
        /// Update for a list of SubmitterSecurity
        /// </summary>
        /// <param name="securityList"></param>
        /// <returns></returns>
        public static List<SubmitterSecurity> GetUniqueSecuritiesFromSecurityList(List<SubmitterSecurity> securityList)
        {
            var mappedSecurities = new Dictionary<string, SubmitterSecurity>();

            foreach (var subSec in securityList)
            {
                // A security without Cusip6 is passed with its Cusip9 to
                // SecurityFormatter.MapCusip9ToConstituentParts before keying. That call works on
                // the caller's own Security object, the same one that ends up in the result.
                if (subSec.Security.Cusip6 == null) { SecurityFormatter.MapCusip9ToConstituentParts(subSec.Security, subSec.Security.Cusip9, false); }

                // A null Cusip9 makes the dictionary indexer throw ArgumentNullException, since
                // dictionary keys cannot be null.
                mappedSecurities[subSec.Security.Cusip9] = subSec;
            }

            var resultList = new List<SubmitterSecurity>();
            foreach (KeyValuePair<string, SubmitterSecurity> kvp in mappedSecurities)
            {
                resultList.Add(kvp.Value);
            }
            return resultList;
        }

        /// <summary>
        /// Select List of unique securities
        /// </summary>
        /// <param name="securityList"></param>
        /// <returns></returns>
        public static List<Security> GetUniqueSecuritiesFromSecurityList(List<Security> securityList)
        {
            // The same last-one-wins rule on Cusip9, without the Cusip6 step.
            var mappedSecurities = new Dictionary<string, Security>();

            foreach (var security in securityList)
            {
                mappedSecurities[security.Cusip9] = security;
            }

            var resultList = new List<Security>();
            foreach (KeyValuePair<string, Security> kvp in mappedSecurities)
            {
                resultList.Add(kvp.Value);
            }
            return resultList;
        }

        /// <summary>
        /// Select List of unique securities
        /// </summary>
        /// <param name="securityIssueList"></param>
        /// <returns></returns>
        public static List<SecurityIssueDTO> GetUniqueSecurityIssueDTOsFromSecurityIssueDTOList(List<SecurityIssueDTO> securityIssueList)
        {
            var mappedSecurityIssues = new Dictionary<string, SecurityIssueDTO>();

            foreach (var securityIssue in securityIssueList)
            {
                // Entries with a null Cusip are dropped rather than used as keys, so they never
                // appear in the result.
                if (securityIssue.Cusip != null)
                {
                    mappedSecurityIssues[securityIssue.Cusip] = securityIssue;
                }
            }

            var resultList = new List<SecurityIssueDTO>();
            foreach (KeyValuePair<string, SecurityIssueDTO> kvp in mappedSecurityIssues)
            {
                resultList.Add(kvp.Value);
            }
            return resultList;
        }
    }
}
