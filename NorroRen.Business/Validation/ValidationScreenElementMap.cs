/*
 * Builds a lookup from screen element keys to the labels shown in validation messages, filled once
 * by the static constructor before first use and exposed through a single property that returns
 * the same dictionary to every caller.
 */
using System.Collections.Generic;

namespace NorroRen.Business.Validation
{
    /// <summary>
    /// Maps screen element keys to the labels used in messages. Unmapped keys produce the generic
    /// message.
    /// </summary>
    public static class ValidationScreenElementMap
    {
        /// <summary>
        /// Keys use the default string comparison, which is case-sensitive, so a key must match its
        /// entry exactly; the liquidity facility keys below have no TextBox suffix, just as
        /// ArsVrdoSearchValidator passes them.
        /// </summary>
        private static readonly Dictionary<string, string> nameMap;

        static ValidationScreenElementMap()
        {
            // Add throws on a duplicate key, which would make the static constructor fail and
            // leave the map unusable.
            nameMap = new Dictionary<string, string>();
            nameMap.Add("maturityDateBeginTextBox", "Maturity Date From");
            nameMap.Add("maturityDateEndTextBox", "Maturity Date To");
            nameMap.Add("approxIssueDateBeginTextBox", "Date of Issuance Begin");
            nameMap.Add("approxIssueDateEndTextBox", "Date of Issuance End");
            nameMap.Add("couponRateBeginTextBox", "Coupon Rate Begin");
            nameMap.Add("couponRateEndTextBox", "Coupon Rate End");
            nameMap.Add("receiveDateFromIssuerTextBox", "Received From Issuer");
            nameMap.Add("auctionDateBeginTextBox", "Auction Date From");
            nameMap.Add("auctionDateEndTextBox", "Auction Date To");
            // ArsVrdoSearchValidator passes these two keys for the auction date values when
            // SearchType is VRDO, so those errors carry the reset-date labels.
            nameMap.Add("resetDateBeginTextBox", "Reset Date \"from\"");
            nameMap.Add("resetDateEndTextBox", "Reset Date \"to\"");
            nameMap.Add("minimumRateBeginTextBox", "Minimum Rate Begin");
            nameMap.Add("minimumRateEndTextBox", "Minimum Rate End");
            nameMap.Add("maximumRateBeginTextBox", "Maximum Rate Begin");
            nameMap.Add("maximumRateEndTextBox", "Maximum Rate End");
            nameMap.Add("rateEffectiveDateBeginTextBox", "Rate Effective Date From");
            nameMap.Add("rateEffectiveDateEndTextBox", "Rate Effective Date To");
            nameMap.Add("liquidityFacilityExpirationDateBegin", "Liquidity Facility Expiration Date From");
            nameMap.Add("liquidityFacilityExpirationDateEnd", "Liquidity Facility Expiration Date To");

            // Keys for other screens share this one map, so every key must be unique across all
            // screens.
            nameMap.Add("periodBeginTextBox", "From Date");
            nameMap.Add("periodEndTextBox", "To Date");
            nameMap.Add("yearEndedTextBox", "Year Ended Date");
            nameMap.Add("periodAsOfTextBox", "As Of Date");
            nameMap.Add("monthlyBeginningTextBox", "Month Beginning Date");
            nameMap.Add("quarterEndedTextBox", "Quarter Ended Date");
            nameMap.Add("documentDatedDateTextBox", "Document Date");

            nameMap.Add("ropBeginDateTextBox", "Retail Order Period Begin Date");
            nameMap.Add("ropEndDateTextBox", "Retail Order Period End Date");
        }

        public static Dictionary<string, string> MapInstance
        {
            // Returns the shared dictionary itself, not a copy, so any change a caller makes
            // affects every later lookup.
            get { return nameMap; }
        }
    }
}
