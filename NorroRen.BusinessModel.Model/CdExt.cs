/*
 * Builds the category-change disclaimer for continuing-disclosure data, stamping the category's
 * end date in MM/dd/yyyy form.
 */
using System;

// ReSharper disable CheckNamespace
namespace NorroRen.BusinessModel.Model
{
    public static class CdExt
    {
        private const string InactiveCategoryDisclaimer = "(on {0} category changed pursuant to Rule 15c2-12)";
        
        public static string CategoryRuleChangeDisclaimer(this ContinuingDisclosureData data, DateTime now)
        {
            if (data.DisclosureSubType != ContinuingDisclosureSubType.BankLoanPre)
            {
                // Only an end date strictly before now qualifies, and BankLoanPre data never gets
                // the text; every other case returns an empty string.
                if (data.CategoryActiveToDate.HasValue && data.CategoryActiveToDate < now)
                {
                    return string.Format(InactiveCategoryDisclaimer, data.CategoryActiveToDate.Value.ToString("MM/dd/yyyy"));
                }
            }
            return string.Empty;
        }
    }
}
