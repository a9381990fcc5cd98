using System;

namespace NorroRen.Business.DataAccess.DTO
{
    /// <summary>
    /// One security row as the DAOs read it, joining the submitted values with the security
    /// master's (KBS/CSB) values; IssueSecurityTreeMapper merges these rows into issues and
    /// securities.
    /// </summary>
    [Serializable]
    public class SecurityIssueDTO
    {
        /// <summary>
        /// [Serializable] covers the auto-property backing fields. Every member here is a string,
        /// bool, DateTime or number, so a new property of a non-serializable type would make
        /// serializing this row throw.
        /// </summary>
        public string Cusip { get; set; }
        public string Cusip6 { get; set; }
        public string CusipIssue { get; set; }
        public string CheckDigit { get; set; }
        public string UnderWrittenStatus { get; set; }
        public string IssueId { get; set; }
        public string IssueHash { get; set; }
        public string TransactionId { get; set; }
        public string SubmissionId { get; set; }
        public string IssueType { get; set; }
        public string SecurityType { get; set; }
        /// <summary>
        /// InSubmission and ChangeInCusipFlag are plain bools, so an unset value reads false and
        /// cannot be told apart from false.
        /// </summary>
        public bool InSubmission { get; set; }
        public DateTime? ClosingDate { get; set; }
        public DateTime? SettledDate { get; set; }
        public DateTime? OriginalDatedDate { get; set; }
        public bool ChangeInCusipFlag { get; set; }
        /// <summary>
        /// The dated and maturity dates are kept once per source (KBS, CSB, user, issue). Nothing
        /// in this class picks one over another.
        /// </summary>
        public DateTime? DatedDateKBS { get; set; }
        public DateTime? DatedDateCSB { get; set; }
        public DateTime? DatedDateIssue { get; set; }
        public DateTime? MaturityDateKBS { get; set; }
        public DateTime? MaturityDateCSB { get; set; }
        public DateTime? MaturityDateUser { get; set; }
        public DateTime? InitialMaturityDateIssue { get; set; }
        public DateTime? FinalMaturityDateIssue { get; set; }
        public double? InterestRate { get; set; }
        public string InterestRateType { get; set; }
        public double? CouponKBS { get; set; }
        public double? CouponCSB { get; set; }
        /// <summary>
        /// Amounts are decimal, while prices, yields and rates are double. Moving a value between
        /// the two can change its last digits.
        /// </summary>
        public decimal? PrincipalAmountSM { get; set; }
        public decimal? MaturityPrincipalAmountUser { get; set; }
        public double? InitialOfferingPriceUser { get; set; }
        public double? ReofferingPrice { get; set; }
        public double? ReofferingYield { get; set; }
        public double? PricedToCallPrice { get; set; }
        public double? PricedToCallYield { get; set; }
        /// <summary>
        /// A float keeps about 7 significant digits, so 99.12345678 stored here reads back as about
        /// 99.12346.
        /// </summary>
        public float? NiidsInitialOfferingPrice { get; set; }
        public float? NiidsInitialOfferingYield { get; set; }
        public string SecurityDescriptionKBS { get; set; }
        public string SecurityDescriptionCSB { get; set; }
        public string LegalIssueDescription { get; set; }
        public string LegalIssuerName { get; set; }
        public string IssuerNameSM { get; set; }
        public string IssueDescriptionSM { get; set; }
        public string StateCSB { get; set; }
        public string StateUser { get; set; }
        public string OriginalCusip9OfRefundedSecurity { get; set; }
        public string NewCusip9OfRefundedSecurity { get; set; }
        public string NewCusip9OfUnrefundedBalance { get; set; }
        /// <summary>
        /// Each agency's rating has a text value and a separate nullable int, and either can be
        /// null without the other.
        /// </summary>
        public string FitchRating { get; set; }
        public int? FitchRatingValue { get; set; }
        public string SnpRating { get; set; }
        public int? SnpRatingValue { get; set; }
        public string KrollRating { get; set; }
        public int? KrollRatingValue { get; set; }
        public string MoodysRating { get; set; }
        public int? MoodysRatingValue { get; set; }
        public string WebAnalytics1 { get; set; }
        public string WebAnalytics2 { get; set; }
        public string WebAnalytics3 { get; set; }
        public DateTime? FormalAwardSaleDateTime { get; set; }
        public DateTime? FirstExecutionDateAndTime { get; set; }
    }
}
