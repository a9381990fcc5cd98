/*
 * Models a securities issue, holding identifiers, names, dates and the submitter securities behind
 * it, and derives display text, selection state, maturity range, par totals and new-issue status
 * from those values. Fluent With* methods set one value and return the same instance, so calls can
 * be chained while the object is built. Equality and hashing follow one key order: IssueId, then
 * IssueHashId, then the generated IssueGuid. XmlElement and XmlIgnore attributes pick short
 * element names or leave members out when the object is serialized to XML. Many members loop over
 * SubmitterSecurities or Securities directly, so they need the lists the constructor creates to
 * stay non-null.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Xml.Serialization;
using NorroRen.BusinessModel.Model.ROP;
using NorroRen.Business.Utility;

#endregion

namespace NorroRen.BusinessModel.Model
{
    [Serializable]
    public class Issue : EntityWithMaturityDateRange, IEquatable<Issue>
    {
        /// <summary>
        /// Only the StateCSB setter writes this field, and that property has no getter, so the
        /// stored value can be read only through this protected field.
        /// </summary>
        protected string _stateCSB;
        /// <summary>
        /// These placeholder strings are what the display properties return when there is no usable
        /// name or the issue was not found.
        /// </summary>
        public const string NO_ISSUE_NAME = "<no issue name>";
        public const string NO_ISSUER_NAME = "<no issuer name>";
        public const string ISSUE_NOT_FOUND = "<issue not found>";

        public DateTime UpdateDate { get; set; }
        public DateTime? FormalAwardDateTime { get; set; }
        public DateTime? FirstExecutionDateTime { get; set; }

        /// <summary>
        /// The *Updated flags are change markers kept out of XML; AnyNiidsFieldUpdated reads all
        /// seven of them.
        /// </summary>
        [XmlIgnore]
        public bool LegalIssuerNameUpdated { get; set; }
        [XmlIgnore]
        public bool LegalIssueDescriptionUpdated { get; set; }
        [XmlIgnore]
        public bool StateUpdated { get; set; }
        [XmlIgnore]
        public bool DatedDateUpdated { get; set; }
        [XmlIgnore]
        public bool ExpectedClosingDateUpdated { get; set; }
        [XmlIgnore]
        public bool FormalAwardDateTimeUpdated { get; set; }
        [XmlIgnore]
        public bool FirstExecutionDateTimeUpdated { get; set; }

        public bool IncludeInitialOfferingPriceYield { get; set; }

        public RetailOrderPeriod RetailOrderPeriod { get; set; }

        private G32NiidsIssueData _niidsIssueData;
        private bool? _isNiidsEligible;


        /// <summary>
        /// Lists and strings start empty so that loops, string joins and name checks work on a new
        /// issue. Underwritten defaults to true. IssueGuid gives each instance its own final-resort
        /// equality key, so two new issues with no IssueId or IssueHashId are not equal.
        /// </summary>
        public Issue()
        {
            ObligatedPersonCDUndertakingInfo = new List<CDUndertakingInfo>();
            OriginalCUSIP9OfRemarketedSecurity = new List<string>();
            Underwritten = true;
            RemarketingIssueCusip = string.Empty;
            State = string.Empty;
            Cusip6 = string.Empty;
            Securities = new List<Security>();
            IssuerName = String.Empty;
            IssueName = String.Empty;
            SubmitterSecurities = new List<SubmitterSecurity>();
            IssueGuid = Guid.NewGuid().ToString();
        }

        /// <summary>
        /// The assignment goes through the AllSelectedForContinuingDisclosure setter, which copies
        /// the value onto every current submitter security; no flag is stored on the issue itself.
        /// </summary>
        public Issue WithAllSelectedForContinuingDisclosure(bool selectedForContinuingDisclosure)
        {
            AllSelectedForContinuingDisclosure = selectedForContinuingDisclosure;
            return this;
        }

        public Issue WithExpectedClosingDate(DateTime? value)
        {
            ExpectedClosingDate = value;
            return this;
        }

        /// <summary>
        /// The issue keeps the caller's list reference, so later changes to that list show up here,
        /// and passing null makes the members that loop over it throw.
        /// </summary>
        public Issue WithSubmitterSecurities(List<SubmitterSecurity> value)
        {
            SubmitterSecurities = value;
            return this;
        }

        public Issue WithLegalIssuerName(string legalIssuerName)
        {
            LegalIssuerName = legalIssuerName;
            return this;
        }

        public Issue WithLegalIssueDescription(string legalIssueDescription)
        {
            LegalIssueDescription = legalIssueDescription;
            return this;
        }

        public Issue WithIssuerState(string issuerState)
        {
            State = issuerState;
            return this;
        }

        public Issue WithSecurityType(string securityType)
        {
            SecurityType = securityType;
            return this;
        }

        public Issue WithIssueType(string issueType)
        {
            IssueType = issueType;
            return this;
        }

        [XmlIgnore]
        public bool IssueNotFound { get; set; }

        public bool ClosingDateExistedOnIssue { get; set; }

        [XmlElement("IsHashId")]
        public string IssueHashId { get; set; }

        /// <summary>
        /// The XML element name maps onto the write-only property, and the value lands in
        /// _stateCSB.
        /// </summary>
        [XmlElement("StSCB")]
        public string StateCSB
        {
            set { _stateCSB = value; }
        }

        [XmlElement("SubId")]
        public string SubmissionId { get; set; }

        public DateTime? SubmissionPostingDate { get; set; }

        public string IssueName { get; set; }

        public string IssueId { get; set; }

        [XmlElement("DtdDt")]
        public DateTime? DatedDate { get; set; }

        public string IssuerName { get; set; }

        [XmlIgnore]
        public List<Security> Securities { get; set; }

        public string Cusip6 { get; set; }

        public string State { get; set; }

        public string StateName { get; set; }

        public decimal? ParValue { get; set; }

        public string IssueType { get; set; }

        [XmlElement("ExpClsDt")]
        public DateTime? ExpectedClosingDate { get; set; }

        [XmlIgnore]
        public bool ExpectedClosingDateWarningAcknowledged { get; set; }

        [XmlElement("TranId")]
        public string TransactionId { get; set; }

        /// <summary>
        /// Sums only securities whose CusipStatus is exactly "UW" or "PARTUW", with case-sensitive
        /// matching. UW adds the full maturity principal and PARTUW adds only the underwritten
        /// part, with null amounts counted as zero. Example: a UW security of 100, a PARTUW
        /// security with 40 underwritten and a third with another status of 500 give 140.
        /// </summary>
        public decimal CalculatedParValueUnderwritten
        {
            get
            {
                decimal calculatedParValueUnderwritten = 0;
                foreach (var submitterSecurity in SubmitterSecurities)
                {
                    switch (submitterSecurity.CusipStatus)
                    {
                        case "UW":
                            calculatedParValueUnderwritten +=
                                (submitterSecurity.Security.MaturityPrincipalAmount ?? 0);
                            break;
                        case "PARTUW":
                            calculatedParValueUnderwritten += (submitterSecurity.Security.ParValueUnderwritten ?? 0);
                            break;
                    }
                }
                return calculatedParValueUnderwritten;
            }
        }

        public string DisplayIssueName
        {
            // HTML-encoded for page output; the WithoutHtmlEncode variant gives the same text raw.
            get { return HttpUtility.HtmlEncode(DisplayIssueNameWithoutHtmlEncode); }
        }

        public string DisplayIssueNameWithoutHtmlEncode
        {
            get
            {
                // A not-found issue shows its marker even when names are present; otherwise the
                // legal description comes before IssueName, and the placeholder appears only when
                // both are empty.
                if (IssueNotFound)
                    return ISSUE_NOT_FOUND;
                if (String.IsNullOrEmpty(LegalIssueDescription) && String.IsNullOrEmpty(IssueName))
                    return NO_ISSUE_NAME;

                return !String.IsNullOrEmpty(LegalIssueDescription) ? LegalIssueDescription : IssueName;
            }
        }

        public string LegalIssueNameOrIssueName
        {
            // Same preference as the display name but with no placeholder, so it can return null
            // or empty.
            get { return !String.IsNullOrEmpty(LegalIssueDescription) ? LegalIssueDescription : IssueName; }
        }

        public string DisplayIssuerName
        {
            get { return HttpUtility.HtmlEncode(DisplayIssuerNameWithoutHtmlEncode); }
        }

        public string DisplayIssuerNameWithoutHtmlEncode
        {
            // Falls back from the legal issuer name to IssuerName, and then to the placeholder.
            get { return !String.IsNullOrEmpty(LegalIssuerNameOrIssuerName) ? LegalIssuerNameOrIssuerName : NO_ISSUER_NAME; }
        }

        public string LegalIssuerNameOrIssuerName
        {
            get { return !String.IsNullOrEmpty(LegalIssuerName) ? LegalIssuerName : IssuerName; }
        }

        public DateTime? PostingDate
        {
            // Null whenever no primary document is attached.
            get { return PrimaryDocument != null ? PrimaryDocument.PostingDate : (DateTime?) null; }
        }

        public string SecurityDescription
        {
            // Null or empty parts become empty text, so an IssuerName of "City" with no IssueName
            // gives "City " with a trailing space.
            get { return String.Format("{0} {1}", IssuerName, IssueName); }
        }

        public string SecurityDescription529
        {
            // The dash separator is added only when IssueName is present: "City - Bonds" or just
            // "City".
            get { return string.Format("{0}{1}", IssuerName, string.IsNullOrEmpty(IssueName) ? String.Empty : String.Format(" - {0}", IssueName)); }
        }

        public string IssueGuid { get; set; }

        [XmlElement("RemIssueCus")]
        public string RemarketingIssueCusip { get; set; }

        public string CombinedIssueData
        {
            get
            {
                // The state part is added only when State is set. Example: issuer "City",
                // description "GO Bonds" and state "NY" give "City GO Bonds (NY)".
                var state = String.IsNullOrEmpty(State) ? String.Empty : String.Format(" ({0})", State);

                return String.Format("{0} {1}{2}", LegalIssuerNameOrIssuerName, LegalIssueNameOrIssueName, state);
            }
        }

        public string CombinedIssueDataWithDatedDate
        {
            get
            {
                // The date uses the full month name, the day without padding and a four-digit
                // year, formatted with the current culture.
                return DatedDate != null ? CombinedIssueData + ", dated " + DatedDate.Value.ToString("MMMM d, yyyy") : CombinedIssueData;
            }
        }

        public bool IsNewIssue
        {
            // Uses the real clock; IsNewIssueImpl takes an ISystemClock so the current time can be
            // fixed.
            get { return IsNewIssueImpl(new SystemClock()); }
        }

        internal bool IsNewIssueImpl(ISystemClock systemClock)
        {
            return IsNewIssueClosingDate(systemClock, ExpectedClosingDate);
        }

        [XmlElement("ChngCusFlg")]
        public bool ChangeInCusipFlag { get; set; }

        public DateTime? GetDateWhenIssueBecomesOld
        {
            get
            {
                // The issue stops being new NewIssueGapFromSettleDate days after the expected
                // closing date; with no closing date there is no such date.
                return ExpectedClosingDate != null
                           ? ExpectedClosingDate.Value.AddDays(TimePeriodUtil.NewIssueGapFromSettleDate)
                           : (DateTime?)null;
            }
        }

        [XmlIgnore]
        public int RecordCount { get; set; }

        [XmlElement("FstTranExec")]
        public DateTime? FirstTransactionExecution { get; set; }
      
        [XmlElement("OrgDtdDt")]
        public DateTime? OriginalDatedDate { get; set; }

        [XmlElement("ParVlUW")]
        public decimal? ParValueUnderwritten { get; set; }

        [XmlElement("LglIssuerName")]
        public string LegalIssuerName { get; set; }

        [XmlElement("LglIssueDesc")]
        public string LegalIssueDescription { get; set; }

        [XmlElement("RelIssue")]
        public Issue RelatedIssue { get; set; }

        [XmlElement("SubSecs")]
        public List<SubmitterSecurity> SubmitterSecurities { get; set; }

        [XmlElement("SecType")]
        public string SecurityType { get; set; }

        [XmlElement("UW")]
        public bool Underwritten { get; set; }

        [XmlElement("OrgCus9RemSec")]
        public List<string> OriginalCUSIP9OfRemarketedSecurity { get; set; }

        [XmlElement("AdvRefFlg")]
        public bool AdvanceRefundFlag { get; set; }

        public int? Source { get; set; }

        [XmlIgnore]
        public Document PrimaryDocument { get; set; }

        /// <summary>
        /// If Source is set, only the value 1 counts as submitted, whatever IssueId holds; only
        /// when Source is null does a non-empty IssueId decide.
        /// </summary>
        public bool IsSubmitted
        {
            get
            {

                if (Source.HasValue)
                    return Source.Value == 1 && Source != null;

                return !String.IsNullOrEmpty(IssueId);
            }
        }

        [XmlIgnore]
        public bool MultipleUwHelpDisplay { get; set; }

        [XmlElement("CdAgrmntSelect")]
        public bool? CdUndertakingAgreementSelection { get; set; }

        [XmlIgnore]
        public bool FiscalYearEndSelection { get; set; }
        [XmlIgnore]
        public bool FilingDatedDateSelection { get; set; }
        [XmlElement("IssuerCDUndtkInfo")]
        public CDUndertakingInfo IssuerCDUndertakingInfo { get; set; }
        [XmlElement("ObligCDUndtkInfo")]
        public List<CDUndertakingInfo> ObligatedPersonCDUndertakingInfo { get; set; }

        public bool? IsNiidsEligible { get { return _isNiidsEligible; } set { _isNiidsEligible = value; } }

        public G32NiidsIssueData NiidsIssueData
        {
            get { return _niidsIssueData; }
            set { _niidsIssueData = value; }
        }

        [XmlIgnore]
        public DateTime? PosDate { get; set; }

        [XmlIgnore]
        public DateTime? DatedDatePosDate
        {
            // When Source is 3, PosDate is returned instead of DatedDate; other members below also
            // switch their output on that same value.
            get { return (Source != null && Source == 3 ? PosDate : DatedDate); }
        }

        [XmlIgnore]
        public string MaturityDateRange
        {
            get
            {
                return Source != null && Source == 3 ? string.Empty : base.MaturityDateRange;
            }
        }

        [XmlIgnore]
        public string OsPosLinkText
        {
            get
            {
                // No link text unless a primary document with a DocumentId is attached.
                if (PrimaryDocument == null || PrimaryDocument.DocumentId == null)
                    return string.Empty;

                return Source != null && Source == 3 ? "POS Available" : "Available";
            }
        }

        public bool NiidsDataFound { get; set; }

        /// <summary>
        /// Compares CUSIPs with invariant culture and ignoring case; cusip9 must not be null
        /// because Equals is called on it.
        /// </summary>
        public bool ContainsCusip(string cusip9)
        {
            foreach (SubmitterSecurity submitterSecurity in SubmitterSecurities)
            {
                if (cusip9.Equals(submitterSecurity.Security.Cusip9, StringComparison.InvariantCultureIgnoreCase))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Figure out if the issue is closed. If a closed issue, you cannot submit notices for it.
        /// </summary>
        /// <returns></returns>
        public bool IsNotClosed()
        {
            // Only the date parts are compared, using the local clock, so an issue closing today
            // still counts as not closed, and an issue with no expected closing date counts as
            // closed.
            if (ExpectedClosingDate != null)
                return ExpectedClosingDate.Value.Date >= DateTime.Now.Date;
            return false;
        }

        /// <summary>
        /// Gets or sets whether all the selections for a given issue are selected.
        /// </summary>
        [XmlIgnore]
        public bool AllSelectedForContinuingDisclosure
        {
            // Computed on each read from the submitter securities; setting it writes to every
            // security.
            get { return AreAllSecuritiesSelectedForContinuingDisclosure(); }
            set { SetAllSubmitterSecuritiesSelectionToValue(value); }
        }
        /// <summary>
        /// Gets or sets whether all the selections for a given issue are "selected" for Financial Reporting
        /// </summary>
        [XmlIgnore]
        public bool AllSelectedForFinancialReport
        {
            get { return AreAllSecuritiesSelectedForFinancialReport(); }
            set { SetAllSubmitterSecuritiesSelectionToValueForFinancialReport(value); }
        }

        /// <summary>
        /// Returns false for an empty list, and stops at the first selected security.
        /// </summary>
        public bool AreAnySecuritiesSelectedForContinuingDisclosure
        {
            get
            {
                foreach (SubmitterSecurity submitterSecurity in SubmitterSecurities)
                {
                    if (submitterSecurity.SelectedForContinuingDisclosure)
                        return true;
                }
                return false;
            }
        }

        [XmlIgnore]
        public int DocumentsAvailableCount { get; set; }

        public bool UserAdded { get; set; }

        public string FinancialReportingStatus { get; set; }

        [XmlIgnore]
        public DateTime? InitialIssueDate { get; set; }

        public bool G36Flag { get; set; }

        public string NiidsFieldsWarningShown { get; set; }

        public string PdfViewLink { get; set; }

        /// <summary>
        /// Backing fields that the constructor leaves null, so these two lists stay null until a
        /// caller assigns them.
        /// </summary>
        private List<G32RetailOrderPeriod> _retailOrderPeriods;
        public List<G32RetailOrderPeriod> RetailOrderPeriods
        {
            get { return _retailOrderPeriods;}
            set { _retailOrderPeriods = value; }
        }

        private List<RefundedSecurity> _refundedSecurities;
        public List<RefundedSecurity> RefundedSecurities
        {
            get { return _refundedSecurities; }
            set { _refundedSecurities = value; }
        }

        [XmlIgnore]
        public bool IsG32 { get; set; }

        private void SetAllSubmitterSecuritiesSelectionToValue(bool value)
        {
            foreach (SubmitterSecurity submitterSecurity in SubmitterSecurities)
                submitterSecurity.SelectedForContinuingDisclosure = value;
        }

        private void SetAllSubmitterSecuritiesSelectionToValueForFinancialReport(bool value)
        {
            foreach (SubmitterSecurity submitterSecurity in SubmitterSecurities)
                submitterSecurity.SelectedForFinancialReport = value;
        }

        private bool AreAllSecuritiesSelectedForContinuingDisclosure()
        {
            // An empty or null list is never "all selected", so setting the flag to true on an
            // issue with no securities still reads back as false.
            if (SubmitterSecurities == null || SubmitterSecurities.Count == 0)
                return false;

            foreach (SubmitterSecurity submitterSecurity in SubmitterSecurities)
            {
                if (!submitterSecurity.SelectedForContinuingDisclosure)
                    return false;
            }
            return true;
        }

        private bool AreAllSecuritiesSelectedForFinancialReport()
        {
            if (SubmitterSecurities == null || SubmitterSecurities.Count == 0)
                return false;

            foreach (SubmitterSecurity submitterSecurity in SubmitterSecurities)
            {
                if (!submitterSecurity.SelectedForFinancialReport)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Builds a new list in the original order that holds the same security objects, so changes
        /// to its items affect the issue.
        /// </summary>
        public List<SubmitterSecurity> GetSubmitterSecuritiesSelectedForContinuingDisclosure()
        {
            List<SubmitterSecurity> selectedForContinuingDisclosure = new List<SubmitterSecurity>();

            foreach (SubmitterSecurity submitterSecurity in SubmitterSecurities)
            {
                if (submitterSecurity.SelectedForContinuingDisclosure)
                    selectedForContinuingDisclosure.Add(submitterSecurity);
            }
            return selectedForContinuingDisclosure;
        }

        /// <summary>
        /// Get the cusips of the issue's submitter securities as a "|" separated string.
        /// </summary>
        /// <returns></returns>
        public string GetIssueStringOfCusips()
        {
            // Joins the 9-character CUSIPs with "|"; an issue with no securities gives an empty
            // string.
            return String.Join("|", SubmitterSecurities.Select(ss => ss.Security.Cusip9));
        }

        /// <summary>
        /// Get list of issues filter by type: 'New Issue'
        /// </summary>
        /// <param name="issues"></param>
        /// <returns></returns>
        public static List<Issue> GetNewIssueList(List<Issue> issues)
        {
            // Keeps only issues whose IssueType is exactly "NEWISSUE", matched with case, and
            // returns them in a new list, leaving the input unchanged.
            List<Issue> result = new List<Issue>();
            foreach (Issue issue in issues)
            {
                if (issue.IssueType == "NEWISSUE")
                    result.Add(issue);
            }

            return result;
        }

        public bool Equals(Issue issue)
        {
            if (issue == null)
                return false;

            // The fallback keys are used only when both IssueIds are null or empty. Example: both
            // IssueIds empty and both IssueHashIds "H" means equal whatever the GUIDs are, but if
            // only one side has an IssueId they compare unequal.
            if (String.IsNullOrEmpty(IssueId) && String.IsNullOrEmpty(issue.IssueId))
            {
                if (String.IsNullOrEmpty(IssueHashId) && String.IsNullOrEmpty(issue.IssueHashId))
                {
                    return Equals(IssueGuid, issue.IssueGuid);
                }

                return Equals(IssueHashId, issue.IssueHashId);
            }
                
            return Equals(IssueId, issue.IssueId);
        }

        public override bool Equals(object obj)
        {
            // Any argument that is not an Issue becomes null under the cast and so compares
            // unequal.
            if (ReferenceEquals(this,  obj))
                return true;

            return Equals(obj as Issue);
        }

        /// <summary>
        /// Hashes the key that Equals compares: IssueId, else IssueHashId, else IssueGuid.
        /// </summary>
        public override int GetHashCode()
        {
            // The hash comes from mutable properties, so changing IssueId, IssueHashId or
            // IssueGuid while the issue sits in a hash set or dictionary key will leave it
            // unfindable.
            if (!String.IsNullOrEmpty(IssueId))
                return IssueId.GetHashCode();
            if (!String.IsNullOrEmpty(IssueHashId))
                return IssueHashId.GetHashCode();
            return (IssueGuid != null ? IssueGuid.GetHashCode() : 0);
        }

        /// <summary>
        /// Figure out the issue maturity dates from a collection of securities.
        /// </summary>
        public void SetMaturityDatesFromSecurities()
        {
            // Both steps scan the same snapshot maturity dates, one for the earliest and one for
            // the latest, so the order of the two calls does not matter.
            SetInitialMaturityDateFromSecurities();
            SetFinalMaturityDateFromSecurities();
        }

        private void SetInitialMaturityDateFromSecurities()
        {
            // MaxValue is a sentinel: if no security has a maturity date it survives the loop and
            // InitialMaturityDate becomes null; MinValue plays the same part for the final date.
            DateTime? lowestPossibleMaturity = DateTime.MaxValue;
            foreach (SubmitterSecurity submitterSecurity in SubmitterSecurities)
            {
                // Each submitter security needs a Security with non-null SnapshotValues, or this
                // line throws.
                DateTime? maturityDate = submitterSecurity.Security.SnapshotValues.MaturityDateKbs;
                if (maturityDate != null && maturityDate.Value < lowestPossibleMaturity)
                    lowestPossibleMaturity = maturityDate.Value;
            }
            InitialMaturityDate = (lowestPossibleMaturity == DateTime.MaxValue) ? null : lowestPossibleMaturity;
        }

        private void SetFinalMaturityDateFromSecurities()
        {
            DateTime? highestPossibleMaturity = DateTime.MinValue;
            foreach (SubmitterSecurity submitterSecurity in SubmitterSecurities)
            {
                DateTime? maturityDate = submitterSecurity.Security.SnapshotValues.MaturityDateKbs;
                if (maturityDate != null && maturityDate.Value > highestPossibleMaturity)
                    highestPossibleMaturity = maturityDate.Value;
            }
            FinalMaturityDate = (highestPossibleMaturity == DateTime.MinValue) ? null : highestPossibleMaturity;
        }

        public bool AnyNiidsFieldUpdated()
        {
            // Any issue-level change marker returns true at once; otherwise each item in
            // Securities, not SubmitterSecurities, is asked to check its own fields.
            if (LegalIssuerNameUpdated || LegalIssueDescriptionUpdated || StateUpdated || DatedDateUpdated || ExpectedClosingDateUpdated || FormalAwardDateTimeUpdated || FirstExecutionDateTimeUpdated)
                return true;

            if (Securities.Any(s => s.AnyNiidsFieldUpdated()))
                return true;
            return false;
        }

        public void CalcIncludeInitialOfferingPriceYield()
        {
            // The flag is true only if some security that is in the submission has an initial
            // offering price. When it is false, the prices on every security are cleared,
            // including those not in the submission, which keeps a later recalculation false.
            IncludeInitialOfferingPriceYield = Securities.Any(s => s.InitialOfferingPrice != null && s.InSubmission);

            if (!IncludeInitialOfferingPriceYield)
                Securities.ForEach(s => s.InitialOfferingPrice = null);

        }

        public static bool IsNewIssueClosingDate(ISystemClock systemClock, DateTime? closingDate)
        {
            if (closingDate != null)
            {
                // TimeSpan.Days truncates toward zero and time of day counts, so 30 days and 23
                // hours after closing gives 30. The issue is new from NewIssueGapUntilSettleDate
                // days before closing through NewIssueGapFromSettleDate days after; if the second
                // were 30, day 30 would still count and day 31 would not.
                int diffInDays = (systemClock.Now - closingDate)?.Days ?? 0;
                return diffInDays <= TimePeriodUtil.NewIssueGapFromSettleDate && diffInDays >= -TimePeriodUtil.NewIssueGapUntilSettleDate;
            }
            return false;

        }

        public string DsaIssueDesc { get; set; }
        public string DsaShortIssueDesc { get; set; }
        public string DsaSecondaryIssueDesc { get; set; }
        public string DsaIssueType { get; set; }
        public string DsaState { get; set; }
    }

}
