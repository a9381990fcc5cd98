/*
 * Holds one security's financial reporting details as a serializable data object: filing timing
 * relative to fiscal year end, the organization web address, the accounting basis, the provider
 * type and the submission record it belongs to. It has no logic.
 */
using System;

namespace NorroRen.BusinessModel.Model
{
    [Serializable]
    // ReSharper disable once InconsistentNaming
    public class FinancialReportingSecurityDetail : IG32FinancialReportingDetail
    {
        public string PrincipalTorrotoId { get; set; }
        public string PersonName { get; set; }
        /// <summary>
        /// Null when no offset was given; it is read together with FiscalYearEndMonth and
        /// FiscalYearEndDay.
        /// </summary>
        public int? DaysAfterFiscalYearEnd { get; set; }
        public int? FiscalYearEndMonth { get; set; }
        public int? FiscalYearEndDay { get; set; }
        public string ReportingAdditionalInformation { get; set; }
        public string OrganizationUrl { get; set; }
        public string OrganizationUrlAdditionalInformation { get; set; }
        public string GaapType { get; set; }
        public string GaapAdditionalInformation { get; set; }
        public string Description { get; set; }
        public string ReportType { get; set; }
        /// <summary>
        /// Could be issuer, obligated person or municipal advisor
        /// </summary>
        public CDUndertakingProviderType ProviderType { get; set; }
        /// <summary>
        /// The submission fields identify the filing these details came from and record who last
        /// changed it.
        /// </summary>
        public string TransactionId { get; set; }
        public string SubmissionId { get; set; }
        public DateTime? UpdateDate { get; set; }
        public string UpdateUser { get; set; }
        public string SubmissionStatus { get; set; }
    }
}
