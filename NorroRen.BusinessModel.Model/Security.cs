/*
 * Holds one security's data for submission, display and XML exchange. The three constructors each
 * set UnderwrittenStatus to empty and create a new SnapshotValues, then pass any CUSIP through the
 * Cusip9 setter, which completes an 8-character value with the validator. Equality, hashing and
 * IsOriginalCusip all read the same _cusip9 field that the setter writes. Members marked
 * XmlIgnore, such as Issue, InSubmission and the NIIDS update flags, are left out of XML, and
 * after deserialization they keep their defaults. The update flags are set from outside this
 * class, and AnyNiidsFieldUpdated only combines them.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Emma.Config;
using NorroRen.BusinessModel.Model.ROP;
using NorroRen.BusinessModel.Validation;

namespace NorroRen.BusinessModel.Model
{
    /// <summary>
    /// A security within an issue. The short XmlElement names form the serialized contract.
    /// Equality is based on the CUSIP-9 and maturity date.
    /// </summary>
    [Serializable]
    public class Security
    {
        /// <summary>
        /// Both call schedule lists start null, and no constructor creates them, so code reading
        /// PremiumCalls or ParCalls must allow for null.
        /// </summary>
        private List<CallSchedule> _premiumCalls;
        private List<CallSchedule> _parCalls;
        private bool? _cav;
        private float? _originalIssueDiscountPrice;
        private float? _originalIssueDiscountYield;
        private bool? _callable;
        private DateTime? _putableStartDate;
        private DateTime? _putableEndDate;
        private bool? _isSinkingFund;
        private bool? _isSuperSinker;
        private string _serialTermIndicator;
        private bool? _retailOrderPeriodFlag;
        private bool? _makeWholeCallFlag;
        private bool? _extraordinaryCallFlag;
        private bool? _capitalAppreciationFlag;
        private bool? _zeroCouponFlag;
        private List<G32RetailOrderPeriod> _retailOrderPeriods;
        /// <summary>
        /// The CUSIP starts as an empty string rather than null. Equals compares this field
        /// directly, so an unset CUSIP and one set to null are not equal, even though GetHashCode
        /// gives both the same hash.
        /// </summary>
        private string _cusip9 = string.Empty;

        /// <summary>
        /// Only UnderwrittenStatus and SnapshotValues get values here, so readers of those two
        /// never see null. Every other member keeps its type's default.
        /// </summary>
        public Security()
        {
            UnderwrittenStatus = string.Empty;
            SnapshotValues = new SnapshotValues();
        }

        /// <summary>
        /// Builds a security from entered text. Each value goes through ValueParser, and
        /// originalSizeText fills MaturityPrincipalAmount, not OriginalSize.
        /// </summary>
        public Security(string cusipText, string maturityDateText, string interestRateText, string originalSizeText, string initialOfferingPriceText, string securityDescription,
            Issue issueToAssociate)
        {
            // This constructor does not chain to the parameterless one, so it repeats the same two
            // initial values itself.
            this.UnderwrittenStatus = string.Empty;
            this.SnapshotValues = new SnapshotValues();

            // The text goes through the Cusip9 setter rather than the field, so an 8-character
            // entry is completed to nine characters before it is stored.
            this.Cusip9 = cusipText;
            this.MaturityDate = ValueParser.ParseDate(maturityDateText);
            this.InterestRate = ValueParser.ParseDouble(interestRateText);
            this.MaturityPrincipalAmount = ValueParser.ParseDecimal(originalSizeText); 
            this.InitialOfferingPrice = ValueParser.ParseDouble(initialOfferingPriceText);
            this.MaturityDescription = securityDescription;
            // The issue is only held in memory. Because Issue is XmlIgnore, a security read back
            // from XML has a null Issue until one is assigned again.
            this.Issue = issueToAssociate;
        }

        public Security(string cusip9)
        {
            this.UnderwrittenStatus = string.Empty;
            this.SnapshotValues = new SnapshotValues();
            // This also goes through the setter, so new Security("12345678") stores the
            // validator's result instead of the raw text.
            this.Cusip9 = cusip9;
        }

        #region SubmissionSpecificAttributes

        [XmlElement("SnapValues")]
        public SnapshotValues SnapshotValues { get; set; }

        [XmlElement("ClsDt")]
        public DateTime? ClosingDate { get; set; }

        [XmlElement("UWStatus")]
        public string UnderwrittenStatus { get; set; }

        #endregion

        /// <summary>
        /// An 8-character value is taken to lack its check digit and is replaced by the validator's
        /// result. Any other length, or null, is stored unchanged.
        /// </summary>
        public string Cusip9
        {
            get { return _cusip9; }
            set
            {
                // The null test comes first so that Length is never read on null. For example, a
                // 9-character value is stored as given, and an 8-character value goes to the
                // validator.
                if (value != null && value.Length == 8)
                {
                    var cusipValidator = new CusipValidator(value);

                    // Whatever the validator returns is stored, and its length is not checked
                    // again here.
                    this._cusip9 = cusipValidator.GetValidCusip();
                }
                else
                {
                    this._cusip9 = value;
                }
            }
        }
        
        [XmlElement("DtdDt")]
        public DateTime? DatedDate { get; set; }

        [XmlElement("MatDt")]
        public DateTime? MaturityDate { get; set; }

        /// <summary>
        /// Leaving the parent issue out of XML keeps the serialized security from pulling the whole
        /// issue in with it.
        /// </summary>
        [XmlIgnore]
        public Issue Issue { get; set; }

       
        [XmlElement("IntRt")]
        public double? InterestRate { get; set; }
        
        
        /// <summary>
        /// The text constructor never sets OriginalSize, because it puts the size text into
        /// MaturityPrincipalAmount.
        /// </summary>
        [XmlElement("OrgSize")]
        public decimal? OriginalSize { get; set; }
        
        [XmlElement("MatDesc")]
        public string MaturityDescription { get; set; }
        
        [XmlElement("IntOfrPrice")]
        public double? InitialOfferingPrice { get; set; }

        [XmlElement("MatPrAmt")]
        public decimal? MaturityPrincipalAmount { get; set; }


        /// <summary>
        /// Cusip6 and CusipIssueCode have no XmlElement name, so XmlSerializer writes them under
        /// their property names. Both must be non-empty for ExistsInSecurityMaster.
        /// </summary>
        public string Cusip6 { set; get; }
        public string CusipIssueCode { set; get; }
        
        [XmlElement("CusChkDgt")]
        public string CusipCheckDigit { set; get; }
        
        [XmlElement("IntRtType")]
        public string InterestRateType { set; get; }

        [XmlElement("PutFlg")]
        public string PutableFlag { set; get; }
        
        [XmlElement("CpnKbs")]
        public double? CouponKbs { set; get; }

        [XmlElement("SetDt")]
        public DateTime? SettlementDate { get; set; }

        [XmlElement("OrgCup9RefSec")]
        public string OriginalCusip9OfRefundedSecurity { get; set; }
        [XmlElement("NewCup9RefSec")]
        public string NewCusip9OfRefundedSecurity { get; set; }
        [XmlElement("NewSec9RefSec")]
        public SubmitterSecurity NewSecurityOfRefundedSecurity { get; set; }
        [XmlElement("NewCup9UnRefBal")]
        public string NewCusip9OfUnrefundedBalance { get; set; }
        [XmlElement("NewSec9UnRefBal")]
        public SubmitterSecurity NewSecurity9OfUnrefundedBalance { get; set; }
        [XmlElement("ParValUW")]
        public decimal? ParValueUnderwritten { get; set; }

        public DateTime? CompletelyCalledDate { get; set; }

        /// <summary>
        /// True when no refunding CUSIP is recorded, or when this security is the one recorded as
        /// refunded.
        /// </summary>
        public bool IsOriginalCusip
        {
            get
            {
                // For example, with _cusip9 "X", this is true when the refunded CUSIP is null or
                // "X", and false when it is "Y".
                return (this._cusip9 == OriginalCusip9OfRefundedSecurity || string.IsNullOrEmpty(this.OriginalCusip9OfRefundedSecurity));
            }
        }

        /// <summary>
        /// Two securities are equal when their CUSIP-9 and maturity date both match.
        /// </summary>
        public override bool Equals(object obj)
        {
            // The "as" cast also accepts subclasses of Security, and any other type or null falls
            // through to false.
            var s = obj as Security;
            if (s != null)
            {
                // Nullable dates compare equal when both are null. A null date never equals a set
                // one, so two securities with the same CUSIP can still be unequal.
                return _cusip9 == s._cusip9 && MaturityDate == s.MaturityDate;
            }
            return false;
        }

        /// <summary>
        /// The hash uses only the CUSIP, which fits Equals, since equal securities always share a
        /// CUSIP. Null and empty CUSIPs hash alike.
        /// </summary>
        public override int GetHashCode()
        {
            // For example, null and "" both hash as string.Empty. This matches Equals, since equal
            // securities already share the exact same CUSIP value.
            return (string.IsNullOrEmpty(_cusip9) ? string.Empty.GetHashCode() : _cusip9.GetHashCode());
        }

        /// <summary>
        /// A security is found in the security master only when both the 6-character base and the
        /// issue code are known.
        /// </summary>
        public bool ExistsInSecurityMaster
        {
            get { return !string.IsNullOrEmpty(this.Cusip6) && !string.IsNullOrEmpty(this.CusipIssueCode); }
        }

        public string FitchRating { get; set; }
        public string SnpRating { get; set; }
        public int? FitchRatingValue { get; set; }
        public int? SnpRatingValue { get; set; }
        public float? NiidsInitialOfferingPrice { get; set; }
        public float? NiidsInitialOfferingYield { get; set; }
        public string NiidsSecurityStatus { get; set; }

        public string WebAnalytics1 { get; set; }
        public string WebAnalytics2 { get; set; }
        public string WebAnalytics3 { get; set; }

        [XmlIgnore]
        public bool InSubmission { get; set; }

        #region NIIDS update flags

        /// <summary>
        /// The update flags are not serialized, so a security read from XML reports no NIIDS
        /// changes until the flags are set again.
        /// </summary>
        [XmlIgnore]
        public bool Cusip9Updated{get;set;}
        [XmlIgnore]
        public bool DatedDateUpdated { get; set; }
        [XmlIgnore]
        public bool MaturityDateUpdated { get; set; }
        [XmlIgnore]
        public bool InterestRateUpdated { get; set; }
        [XmlIgnore]
        public bool InterestRateTypeUpdated { get; set; }
        [XmlIgnore]
        public bool MaturityPrincipalAmountUpdated { get; set; }
        [XmlIgnore]
        public bool NiidsInitialOfferingPriceUpdated { get; set; }
        [XmlIgnore]
        public bool NiidsInitialOfferingYieldUpdated { get; set; }

        /// <summary>
        /// When importing a Security from Submission Import UI, this flag is needed to
        /// make sure the Security's Initial Offering Price is fetched not from Security Master but from Submission.
        /// </summary>
        [XmlIgnore]
        public bool InitialOfferingPriceFromSub { get; set; }

        /// <summary>
        /// True if any NIIDS-sourced field was changed. A new field needs a flag of its own added
        /// here, or its change goes unnoticed.
        /// </summary>
        public bool AnyNiidsFieldUpdated()
        {
            // The check stops at the first true flag, and reading the flags has no side effects,
            // so their order does not matter.
            return Cusip9Updated ||
                   DatedDateUpdated ||
                   MaturityDateUpdated ||
                   InterestRateUpdated ||
                   InterestRateTypeUpdated ||
                   MaturityPrincipalAmountUpdated ||
                   NiidsInitialOfferingPriceUpdated ||
                   NiidsInitialOfferingYieldUpdated;
        }

        #endregion

        public string KrollRating { get; set; }
        public int? KrollRatingValue { get; set; }

        public string MoodysRating { get; set; }
        public int? MoodysRatingValue { get; set; }

        public string DsaIssueDesc { set; get; }
        public string DsaSecondaryIssueDesc { set; get; }
        public string DsaIssueType { get; set; }
        public string DsaState { set; get; }

        /// <summary>
        /// The getter returns the stored list itself, so a caller that changes it changes this
        /// security's calls. Nothing here sorts premium calls by Order.
        /// </summary>
        public List<CallSchedule> PremiumCalls
        {
            get { return _premiumCalls; }
            set { _premiumCalls = value; }
        }

        public List<CallSchedule> ParCalls
        {
            get { return _parCalls; }
            set { _parCalls = value; }
        }

        /// <summary>
        /// This is the same shared list instance, not a copy, and it is null until assigned.
        /// </summary>
        public List<G32RetailOrderPeriod> RetailOrderPeriods
        {
            get { return _retailOrderPeriods; }
            set { _retailOrderPeriods = value; }
        }

        /// <summary>
        /// These nullable flags keep null apart from false, so "not known" is not read as "no".
        /// </summary>
        public bool? Cav
        {
            get { return _cav; }
            set { _cav = value; }
        }

        public float? OriginalIssueDiscountPrice
        {
            get { return _originalIssueDiscountPrice; }
            set { _originalIssueDiscountPrice = value; }
        }

        public float? OriginalIssueDiscountYield
        {
            get { return _originalIssueDiscountYield; }
            set { _originalIssueDiscountYield = value; }
        }

        /// <summary>
        /// The IsCallable property is backed by the _callable field, and the name differs only in
        /// the "Is" prefix.
        /// </summary>
        public bool? IsCallable
        {
            get { return _callable; }
            set { _callable = value; }
        }


        public DateTime? PutableStartDate
        {
            get { return _putableStartDate; }
            set { _putableStartDate = value; }
        }

        public DateTime? PutableEndDate
        {
            get { return _putableEndDate; }
            set { _putableEndDate = value; }
        }

        public bool? IsSinkingFund
        {
            get { return _isSinkingFund; }
            set { _isSinkingFund = value; }
        }

        public bool? IsSuperSinker
        {
            get { return _isSuperSinker; }
            set { _isSuperSinker = value; }
        }

        public bool? RetailOrderPeriodFlag
        {
            get { return _retailOrderPeriodFlag; }
            set { _retailOrderPeriodFlag = value; }
        }

        public string SerialTermIndicator
        {
            get { return _serialTermIndicator; }
            set { _serialTermIndicator = value; }
        }

        /// <summary>
        /// The property name capitalises "Ordinary" differently from its backing field,
        /// _extraordinaryCallFlag.
        /// </summary>
        public bool? ExtraOrdinaryCallFlag
        {
            get { return _extraordinaryCallFlag; }
            set { _extraordinaryCallFlag = value; }
        }

        public bool? MakeWholeCallFlag
        {
            get { return _makeWholeCallFlag; }
            set { _makeWholeCallFlag = value; }
        }

        public bool? CapitalAppreciationFlag
        {
            get { return _capitalAppreciationFlag; }
            set { _capitalAppreciationFlag = value; }
        }

        /// <summary>
        /// The zero-coupon flag is stored separately and is not derived from InterestRate or
        /// CouponKbs.
        /// </summary>
        public bool? ZeroCouponFlag
        {
            get { return _zeroCouponFlag; }
            set { _zeroCouponFlag = value; }
        }
    }
}
