using System;

namespace NorroRen.BusinessModel.Model.SearchTablePopulation
{
    /// <summary>
    /// One row of the CUSIP-9 search table.
    /// </summary>
    public class SecurityC9
    {
        public string SecurityId { get; set; }
        public string IssueId { get; set; }
        public string IssueHash { get; set; }
        public string Cusip6 { get; set; }
        public string State { get; set; }
        public string IssuerName { get; set; }
        public string LegalIssuerName { get; set; }
        public string IssueDesc { get; set; }
        public string LegalIssueDesc { get; set; }
        public DateTime? MaturityDate { get; set; }
        /// <summary>
        /// Every *Src int sits beside the value it goes with, and null means it was not set.
        /// </summary>
        public DateTime? MATURITY_MMYY { get; set; }
        public DateTime? ClosingDate { get; set; }
        public int? ClosingDateSrc { get; set; }
        public DateTime? DatedDate { get; set; }
        public double? InterestRate { get; set; }
        public string InterestType { get; set; }
        /// <summary>
        /// PrincipalAmount is double here, while SecurityIssueDTO.PrincipalAmountSM is decimal.
        /// Converting decimal to double keeps only about 15 to 17 significant digits.
        /// </summary>
        public double? PrincipalAmount { get; set; }
        public int? PrincipalAmountSrc { get; set; }
        public double? InitialOfferingPrice { get; set; }
        public int? InitialOfferingPriceSrc { get; set; }
        public string ProceedsPurpose { get; set; }
        public string SecuredBy { get; set; }
        public string Insured { get; set; }
        public int? FinlrptDaysAfterFiscalYear { get; set; }
        /// <summary>
        /// Each rating comes as text plus a nullable int code, and either can be null without the
        /// other.
        /// </summary>
        public string SnpLTRating { get; set; }
        public int? SnpLTRatingCode { get; set; }
        public string FitchLTRating { get; set; }
        public int? FitchLTRatingCode { get; set; }
    }
}
