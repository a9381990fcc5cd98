/*
 * Describes one continuing-disclosure category choice: its subtype enum and code, dates, free
 * text, period type, flags, display order and subcategory lists. Three static predicates place a
 * subtype in one of three groups. The first group is the four Abs subtypes under 15Ga1. The second
 * is a listed set counted as voluntary. Everything else falls under 15c212. The 15c212 test is the
 * complement of the other two, so the groups never overlap and every subtype lands in exactly one.
 */
using NorroRen.BusinessModel.Model.FinancialReporting;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace NorroRen.BusinessModel.Model {
    [Serializable]
    public class ContinuingDisclosureData
    {
        /// <summary>
        /// Starts with subtype None and empty, non-null subcategory lists, so callers can add to
        /// them without a null check.
        /// </summary>
        public ContinuingDisclosureData()
        {
            IsDefaultOther = false;
            DisclosureSubType = ContinuingDisclosureSubType.None;
            CdSubcategories = new List<CdSubcategory>();
            CdSubcategoryCodes = new List<string>();
        }
        
        public ContinuingDisclosureSubType DisclosureSubType { get; set; }

        public string DisclosureSubTypeCode { get; set; }

        /// <summary>
        /// True only for the listed subtypes. The trailing 15Ga1 check ensures no subtype can count
        /// as both voluntary and 15Ga1, even if the two lists come to share a value. Example:
        /// Budget returns true, while InitialAbs and None return false.
        /// </summary>
        public static bool IsVoluntaryDisclosureSubType(ContinuingDisclosureSubType disclosureSubType)
        {
            return (disclosureSubType == ContinuingDisclosureSubType.PeriodicOther
                || disclosureSubType == ContinuingDisclosureSubType.Quarterly
                || disclosureSubType == ContinuingDisclosureSubType.OtherEvent
                || disclosureSubType == ContinuingDisclosureSubType.ChangeAccountingStandard
                || disclosureSubType == ContinuingDisclosureSubType.ChangeFiscalYear
                || disclosureSubType == ContinuingDisclosureSubType.Interim
                || disclosureSubType == ContinuingDisclosureSubType.Budget
                || disclosureSubType == ContinuingDisclosureSubType.InvestmentPolicy
                || disclosureSubType == ContinuingDisclosureSubType.MaterialProvided
                || disclosureSubType == ContinuingDisclosureSubType.ConsultantReports
                || disclosureSubType == ContinuingDisclosureSubType.Amendment
                || disclosureSubType == ContinuingDisclosureSubType.ObligatedPerson
                || disclosureSubType == ContinuingDisclosureSubType.InvestorNotice
                || disclosureSubType == ContinuingDisclosureSubType.IRSCommunication
                || disclosureSubType == ContinuingDisclosureSubType.Bid
                || disclosureSubType == ContinuingDisclosureSubType.Capital
                || disclosureSubType == ContinuingDisclosureSubType.Litigation
                || disclosureSubType == ContinuingDisclosureSubType.PartyChange
                || disclosureSubType == ContinuingDisclosureSubType.PartyChangeTender
                || disclosureSubType == ContinuingDisclosureSubType.Derivative
                || disclosureSubType == ContinuingDisclosureSubType.CategoryUnreported
                || disclosureSubType == ContinuingDisclosureSubType.BankLoan
                || disclosureSubType == ContinuingDisclosureSubType.BankLoanPre)
                && !ContinuingDisclosureData.Is15Ga1DisclosureSubType(disclosureSubType);
        }

        /// <summary>
        /// Defined by exclusion, so any subtype in neither list lands here, including None and any
        /// enum value not named in either list. Example: None returns true, while Quarterly and
        /// AnnualAbs return false.
        /// </summary>
        public static bool Is15c212DisclosureSubType(ContinuingDisclosureSubType disclosureSubType)
        {
            return !ContinuingDisclosureData.IsVoluntaryDisclosureSubType(disclosureSubType)
                && !ContinuingDisclosureData.Is15Ga1DisclosureSubType(disclosureSubType);            
        }

        /// <summary>
        /// Matches exactly four subtypes. Membership here overrides the voluntary list, because
        /// IsVoluntaryDisclosureSubType excludes anything this returns true for.
        /// </summary>
        public static bool Is15Ga1DisclosureSubType(ContinuingDisclosureSubType disclosureSubType)
        {
            return disclosureSubType == ContinuingDisclosureSubType.InitialAbs
                || disclosureSubType == ContinuingDisclosureSubType.QuarterlyAbs
                || disclosureSubType == ContinuingDisclosureSubType.AnnualAbs
                || disclosureSubType == ContinuingDisclosureSubType.OtherAbs;            
        }

        public DateTime? BeginDate { get; set; }

        public DateTime? EndDate { get; set; }

        public DateTime? AsOfDate { get; set; }

        public DateTime? DatedDate { get; set; }

		/// <summary>
		/// Skipped by XmlSerializer, so it is not written out and comes back null after an XML
		/// round trip.
		/// </summary>
		[XmlIgnore]
		public DateTime? EventDisplayDate { get; set; }

        public DateTime? CategoryActiveToDate { get; set; }

        public string OtherText { get; set; }

        public ContinuingDisclosurePeriodType? PeriodType { get; set; }

        /// <summary>
        /// Stored independently of the static predicates; nothing in this class sets it from
        /// DisclosureSubType.
        /// </summary>
        public bool VoluntaryDisclosureFlag { get; set; }

        /// <summary>
        /// Also skipped by XmlSerializer; after deserialization it holds the constructor's false.
        /// </summary>
        [XmlIgnore]
        public bool IsDefaultOther { get; set; }

        public string DisclosureSubTypeText { get; set; }

        public ContinuingDisclosureType Type { get; set; }

        /// <summary>
        /// Like VoluntaryDisclosureFlag, this is a plain stored value that the class does not
        /// derive from the subtype.
        /// </summary>
        public bool Rule15c212Flag { get; set; }

        public int DisplayOrder { get; set; }

        public string DisclosureSubTypeShortText { get; set; }

        public List<CdSubcategory> CdSubcategories { get; set; }

        public List<string> CdSubcategoryCodes { get; set; }
    }
}
