/*
 * Carries the issue-level fields for one issue identified by IssueId. These cover distribution and
 * sale details, denominations, interest terms, tax status, call, put and redemption schedules, and
 * the related organizations as LeiEntity lists. Nearly every value-typed field is nullable, so
 * null means "not provided" rather than false or zero. There is no constructor, so every list
 * starts out null.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace NorroRen.BusinessModel.Model
{
    [Serializable]
    [ExcludeFromCodeCoverage]
    public class G32NiidsIssueData
    {
        /// <summary>
        /// Each nullable flag has three states; mapping it to a plain bool would merge "not
        /// provided" into false.
        /// </summary>
        public bool? NewMoneyFlag { get; set; }
        public bool? RestrictionOnNewIssueFlag { get; set; }
        public string DistributionType { get; set; }
        public string DistributionTypeOther { get; set; }
        public string CertificateType { get; set; }
        public string SaleMethod { get; set; }
        public double? MinimumDenomination { get; set; }
        public double? MultipleDenomination { get; set; }
        public bool? ChangeInOriginalMinimumDenominationAllowedFlag { get; set; }
        public double? TotalParValue { get; set; }
        public string SeriesId { get; set; }
        public string RepaymentSource { get; set; }
        public DateTime? FirstPaymentDate { get; set; }
        public string AdvancedRefundingMethod { get; set; }
        /// <summary>
        /// CreditEnhancementApplicableFlag and the CreditEnhancements list are set independently,
        /// and nothing here keeps them consistent.
        /// </summary>
        public bool? CreditEnhancementApplicableFlag { get; set; }
        public bool? StepUpFlag { get; set; }
        public bool? PacBondFlag { get; set; }
        public string InterestClassification { get; set; }
        public string InterestCalculationMethod { get; set; }
        public string InterestType { get; set; }
        public string InterestMethod { get; set; }
        public string PaymentFrequencyType { get; set; }
        public double? PaymentFrequencyNumber { get; set; }
        public string VariableInterestBasis { get; set; }
        public double? VariableInterestIndexSpread { get; set; }
        public string VariableInterestIndexName { get; set; }
        public string VariableInterestIndexDateType { get; set; }
        public bool? FederalTaxableFlag { get; set; }
        public bool? StateTaxableFlag { get; set; }
        public bool? BankQualifiedFlag { get; set; }
        public bool? FederalAlternativeMinimumTaxFlag { get; set; }
        public bool? StateAlternativeMinimumTaxFlag { get; set; }
        public string RedemptionFrequencyType { get; set; }
        public double? RedemptionFrequencyNumber { get; set; }
        public string CallType { get; set; }
        public string CallScheduleType { get; set; }
        public int? DaysToCallNotice { get; set; }
        public string CallNotificationWindow { get; set; }
        public string PutType { get; set; }
        public double? PutFrequencyNumber { get; set; }
        public string PutFrequencyType { get; set; }
        /// <summary>
        /// Callers must check each of these lists for null before iterating, because nothing here
        /// creates them.
        /// </summary>
        public List<LeiEntity> ObligorOrganizations { get; set; }
        public List<LeiEntity> SyndicateManagers { get; set; }
        public List<LeiEntity> MunicipalAdvisors { get; set; }
        public string IssueId { get; set; }
        public List<G32NiidsCreditEnhancement> CreditEnhancements { get; set; }
        /// <summary>
        /// NoMunicipalAdvisorsFlag is separate from the MunicipalAdvisors list, and nothing ties
        /// the two together.
        /// </summary>
        public bool? NoMunicipalAdvisorsFlag { get; set; }
        public bool? SubjectedToObjectiveCriteria { get; set; }
    }
}
