/*
 * Models an issuer identified by Cusip6 together with its list of issues, and rolls the issues'
 * selection flags up to the issuer. The AllSelected properties read by asking every issue and
 * write by pushing the value down to every issue, so selection state lives only in the Issue
 * objects. Equality and the hash code depend on Cusip6 alone. The constructor creates an empty
 * IssueList, and the other methods iterate it directly.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Xml.Serialization;

namespace NorroRen.BusinessModel.Model
{
    [Serializable]
    public class Issuer
    {
        public Issuer()
        {
            IssueList = new List<Issue>();
        }

        public string Cusip6 { get; set; }
        public string IssuerName { get; set; }
        public string LatestLegalIssuerName { get; set; }

        /// <summary>
        /// Uses LatestLegalIssuerName when it is non-empty and otherwise falls back to IssuerName,
        /// which may itself be null.
        /// </summary>
        public string LegalIssuerNameOrIssuerName
        {
            get
            {
                if (!string.IsNullOrEmpty(LatestLegalIssuerName))
                {
                    return LatestLegalIssuerName;
                }
                return IssuerName;
            }
        }

        [ExcludeFromCodeCoverage]
        public string Origin { get; set; }
        public string State { get; set; }
        public List<Issue> IssueList { get; set; }

        /// <summary>
        /// Keeps, in list order, every issue that has at least one security selected, so a partly
        /// selected issue is included.
        /// </summary>
        [ExcludeFromCodeCoverage]
        public List<Issue> GetIssuesSelectedForContinuingDisclosure()
        {
            List<Issue> selectedIssues = new List<Issue>();

            foreach (var issue in IssueList)
            {
                if (issue.AreAnySecuritiesSelectedForContinuingDisclosure)
                {
                    selectedIssues.Add(issue);
                }
            }

            return selectedIssues;
        }

        /// <summary>
        /// Returns the first issue in list order that has a non-empty name and whose
        /// AllSelectedForContinuingDisclosure is true. If none matches, it returns string.Empty.
        /// </summary>
        public string GetFirstNonNullIssueNameSelectedForCD()
        {
            foreach (Issue issue in IssueList)
            {
                if (!string.IsNullOrEmpty(issue.LegalIssueNameOrIssueName)
                    && issue.AllSelectedForContinuingDisclosure)
                {
                    return issue.LegalIssueNameOrIssueName;
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Two issuers are equal when they have the same runtime type and the same Cusip6, whatever
        /// their names or issues, which keeps this consistent with GetHashCode.
        /// </summary>
        [ExcludeFromCodeCoverage]
        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            if (obj.GetType() != GetType())
            {
                return false;
            }

            Issuer other = (Issuer)obj;

            if (other.Cusip6 == Cusip6)
            {
                return true;
            }
            return false;
        }

        [ExcludeFromCodeCoverage]
        public bool AreAnyIssuesSelectedForContinuingDisclosure()
        {
            foreach (var issue in IssueList)
            {
                if (issue.AreAnySecuritiesSelectedForContinuingDisclosure)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Setting this overwrites every issue's flag, and XmlIgnore keeps XML serialization from
        /// writing or reading it.
        /// </summary>
        [XmlIgnore]
        public bool AllSelectedForContinuingDisclosure
        {
            get { return AreAllIssuesSelectedForContinuingDisclosure(); }
            set { SetAllIssuesCDSelectionToValue(value); }
        }

        [XmlIgnore]
        [ExcludeFromCodeCoverage]
        public bool AllSelectedForFinancialReport
        {
            get { return AreAllIssuesSelectedForFinancialReport(); }
            set { SetAllIssuesFinancialReportSelectionToValue(value); }
        }

        private void SetAllIssuesCDSelectionToValue(bool value)
        {
            foreach (Issue issue in IssueList)
            {
                issue.AllSelectedForContinuingDisclosure = value;
            }
        }

        private void SetAllIssuesFinancialReportSelectionToValue(bool value)
        {
            foreach (Issue issue in IssueList)
            {
                issue.AllSelectedForFinancialReport = value;
            }
        }

        /// <summary>
        /// An issuer with no issues counts as not selected. Setting the property to true on it
        /// changes nothing, and reading it still gives false.
        /// </summary>
        private bool AreAllIssuesSelectedForContinuingDisclosure()
        {
            if (IssueList.Count == 0) return false;

            foreach (Issue issue in IssueList)
            {
                if (!issue.AllSelectedForContinuingDisclosure)
                    return false;
            }
            return true;
        }

        private bool AreAllIssuesSelectedForFinancialReport()
        {
            if (IssueList.Count == 0) return false;

            foreach (Issue issue in IssueList)
            {
                if (!issue.AllSelectedForFinancialReport)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Cusip6 must be set before the issuer is hashed, for example before it is used as a
        /// dictionary key.
        /// </summary>
        [ExcludeFromCodeCoverage]
        public override int GetHashCode()
        {
            return Cusip6.GetHashCode();
        }

        /// <summary>
        /// Cuts IssuerName to maxLength characters and appends "...", so "Springfield" with a limit
        /// of 6 gives "Spring...". Names at or under the limit, and null, are returned unchanged.
        /// </summary>
        [ExcludeFromCodeCoverage]
        public string GetShortName(int maxLength)
        {
            if (!string.IsNullOrEmpty(IssuerName) && IssuerName.Length > maxLength)
            {
                return string.Format("{0}...", IssuerName.Substring(0, maxLength));
            }
            return IssuerName;
        }
    }
}
