/*
 * Holds the filters for an ARS/VRDO search, mostly as raw strings and checkboxes, plus the page
 * number and sort settings used for paging. ToString turns whichever filters are filled in into an
 * HTML summary. Single values and the checkbox groups become "label: value" entries, begin/end
 * pairs become ranges with negative numbers shown in parentheses, and entries are joined with
 * commas and periodic <br/> breaks. The companion helper maps a one-letter rate type code, in
 * either case, to an image file name, a short alt text and a longer help text; the ARS and VRDO
 * wording differs only for the maximum-rate code.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace NorroRen.BusinessModel.Model
{
    [Serializable]
    public class ArsVrdoSearchCriteriaForm
    {
        public ArsVrdoSearchCriteriaForm()
        {
            // Default PageNum for search result pagination
            this.PageNum = 0;
        }

        public ArsVrdoSearchType SearchType { get; set; }
        public string Cusip { get; set; }
        public string State { get; set; }

        /// <summary>
        /// Each of the five rate-type properties holds a code that GetRateTypesAsString passes to
        /// RateResetMarketActivity.GetRateTypeDescription. Null or empty means that type is not
        /// selected, and nothing checks that a property holds the code its name suggests.
        /// </summary>
        public string SetByAuctionRateType { get; set; }
        public string AllHoldRateRateType { get; set; }
        public string SetByAgentRateType { get; set; }
        public string SetByFormulaRateType { get; set; }
        public string MaximumRateRateType { get; set; }

        /// <summary>
        /// Range bounds are kept as the text that was entered, and either end may be empty. Nothing
        /// here parses them except FormatNumber, which does so only while building the summary.
        /// </summary>
        public string AuctionDateBegin { get; set; }
        public string AuctionDateEnd { get; set; }

        public string MaturityDateEnd { get; set; }
        public string MaturityDateBegin { get; set; }

        public string InterestRateBegin { get; set; }
        public string InterestRateEnd { get; set; }

        public string MinimumRateBegin { get; set; }
        public string MinimumRateEnd { get; set; }

        public string MaximumRateBegin { get; set; }
        public string MaximumRateEnd { get; set; }

        public string ResetPeriodBegin { get; set; }
        public string ResetPeriodEnd { get; set; }

        /// <summary>
        /// SearchHelper recomputes the row bounds from PageNum on every read, and they are not
        /// stored, so changing PageNum moves them too.
        /// </summary>
        public int MinRowNum { get { return SearchHelper.GetMinRowNum(PageNum); } }
        public int MaxRowNum { get { return SearchHelper.GetMaxRowNum(PageNum); } }
        public int PageNum { get; set; }

        public string SortExpression { get; set; }
        public string SortDirection { get; set; }

        /// <summary>
        /// The three participant checkboxes and the three liquidity facility checkboxes below are
        /// turned into fixed label lists by GetAuctionParticipantsAsString and
        /// GetLiquidityProviders.
        /// </summary>
        public bool AuctionParticipantDealer { get; set; }
        public bool AuctionParticipantIssuer { get; set; }
        public bool AuctionParticipantCustomer { get; set; }

        public string BidToCoverRatioBegin { get; set; }
        public string BidToCoverRatioEnd { get; set; }

        public bool LiquidityFacilityStandbyBondPurchaseAgreement { get; set; }
        public bool LiquidityFacilityLetterOfCredit { get; set; }
        public bool LiquidityFacilitySelfLiquidity { get; set; }

        public string LiquidityFacilityExpirationDateBegin { get; set; }
        public string LiquidityFacilityExpirationDateEnd { get; set; }

        public string LiquidityFacilityProviderIdentity { get; set; }

        public string RateEffectiveDateBegin { get; set; }
        public string RateEffectiveDateEnd { get; set; }

        public string RemarketingAgent { get; set; }

        /// <summary>
		/// Loops the datadictionary appending when criteria when it's not null
		/// </summary>
		/// <returns></returns>
		public string ToString()
        {
            // Entries are collected in a fixed order, with single-value criteria first and the
            // nine ranges after, and each is added only when it has content. They are then joined
            // into one HTML string, so an empty form yields an empty string.
            string s = string.Empty;
            List<string> criteriaList = new List<string>();

            // Every AddCriteria call here passes the same string as both the emptiness test and
            // the displayed value.
            AddCriteria(Cusip, Cusip, "CUSIP", criteriaList);
            AddCriteria(State, State, "State", criteriaList);

            string rateTypes = this.GetRateTypesAsString();
            AddCriteria(rateTypes, rateTypes, "Rate Type", criteriaList);

            string auctionParticipants = GetAuctionParticipantsAsString();
            AddCriteria(auctionParticipants, auctionParticipants, "Auction Participants", criteriaList);

            string liquidityProviders = GetLiquidityProviders();
            AddCriteria(liquidityProviders, liquidityProviders, "Liquidity Facility Type", criteriaList);
            AddCriteria(LiquidityFacilityProviderIdentity, LiquidityFacilityProviderIdentity, "Identity of Liquidity Provider", criteriaList);

            // The single AuctionDate pair is labelled Reset Date for VRDO searches and Auction
            // Date for any other SearchType.
            AddCriteriaRange(AuctionDateBegin, AuctionDateEnd, SearchType == ArsVrdoSearchType.VRDO ? "Reset Date" : "Auction Date", criteriaList);
            AddCriteriaRange(MaturityDateBegin, MaturityDateEnd, "Maturity Date", criteriaList);
            AddCriteriaRange(InterestRateBegin, InterestRateEnd, "Interest Rate", criteriaList);
            AddCriteriaRange(MinimumRateBegin, MinimumRateEnd, "Minimum Rate", criteriaList);
            AddCriteriaRange(MaximumRateBegin, MaximumRateEnd, "Maximum Rate", criteriaList);
            AddCriteriaRange(ResetPeriodBegin, ResetPeriodEnd, "Reset Period", criteriaList);
            AddCriteriaRange(BidToCoverRatioBegin, BidToCoverRatioEnd, "Bid to Cover Ratio", criteriaList);
            AddCriteriaRange(RateEffectiveDateBegin, RateEffectiveDateEnd, "Rate Effective Date", criteriaList);
            AddCriteriaRange(LiquidityFacilityExpirationDateBegin, LiquidityFacilityExpirationDateEnd, "Liquidity Facility Expiration Date", criteriaList);

            for (int i = 0; i < criteriaList.Count; i++)
            {
                if (i != 0)
                {
                    s += ", ";
                }

                // A break goes after the comma before indexes 3, 6, 9 and so on, because i - 1 > 0
                // rules out 0 and 1. For example, five entries A to E give "A, B, C, <br/>D, E".
                if (i - 1 > 0 && i % 3 == 0)
                {
                    s += "<br/>";
                }

                s += criteriaList[i];
            }

            return s;
        }

        private void AddCriteriaRange(string beginValue, string endValue, string prefix, List<string> values)
        {
            // An entry is added when at least one bound is non-empty; GetRangeValue decides
            // whether it reads as a single value or a range.
            if (!string.IsNullOrEmpty(beginValue) || !string.IsNullOrEmpty(endValue))
            {
                // The label is wrapped in <strong>, and the values are HTML-encoded.
                values.Add(string.Format("<strong>{0}:</strong> {1}", prefix, System.Net.WebUtility.HtmlEncode(GetRangeValue(beginValue, endValue))));
            }
        }

        private void AddCriteria(string criteria, string value, string prefix, List<string> values)
        {
            // WebUtility.HtmlEncode escapes characters such as < and & in the value so they show
            // as text. The prefix is inserted as-is, so it must be literal label text.
            if (!string.IsNullOrEmpty(criteria))
            {
                values.Add(string.Format("<strong>{0}:</strong> {1}", prefix, System.Net.WebUtility.HtmlEncode(value)));
            }
        }

        private static string GetRangeValue(string beginValue, string endValue)
        {
            // There are four cases: two different bounds give "begin - end", equal bounds give one
            // value, and a lone bound is shown by itself. Equality is tested on the raw text, so
            // "1" and "1.0" still show as "1 - 1.0", while "-1.5" and "2" give "(1.5) - 2".
            string rangeValue = "";

            if (!string.IsNullOrEmpty(beginValue))
            {
                rangeValue = FormatNumber(beginValue);

                if (!string.IsNullOrEmpty(endValue) && beginValue != endValue)
                {
                    rangeValue += " - " + FormatNumber(endValue);
                }
            }
            else if (!string.IsNullOrEmpty(endValue))
            {
                rangeValue = FormatNumber(endValue);
            }

            return rangeValue;
        }

        /// <summary>
        /// Display negative ranges as parenthesis.
        /// </summary>
        /// <param name="numberValue"></param>
        /// <returns></returns>
        private static string FormatNumber(string numberValue)
        {
            // This parses with Single.TryParse under the current culture. Text that is not a
            // number, and every non-negative number, comes back exactly as given, while a negative
            // one is re-rendered from the float, so "-2.50" becomes "(2.5)".
            float value;

            // Do we have a number?
            if (Single.TryParse(numberValue, out value))
            {
                // Is it negative?
                if (value < 0)
                {
                    return "(" + Math.Abs(value) + ")";
                }
            }

            return numberValue;
        }

        private string GetRateTypesAsString()
        {
            // Each selected rate type is appended with a trailing ", ", then Remove cuts from the
            // last separator to the end. With the auction and formula types set, the result is
            // "<auction description>, <formula description>"; with none set, it is empty.
            StringBuilder rateTypeString = new StringBuilder();

            if (!string.IsNullOrEmpty(SetByAuctionRateType))
            {
                rateTypeString.Append(RateResetMarketActivity.GetRateTypeDescription(SetByAuctionRateType) + ", ");
            }

            if (!string.IsNullOrEmpty(AllHoldRateRateType))
            {
                rateTypeString.Append(RateResetMarketActivity.GetRateTypeDescription(AllHoldRateRateType) + ", ");
            }

            if (!string.IsNullOrEmpty(SetByAgentRateType))
            {
                rateTypeString.Append(RateResetMarketActivity.GetRateTypeDescription(SetByAgentRateType) + ", ");
            }

            if (!string.IsNullOrEmpty(SetByFormulaRateType))
            {
                rateTypeString.Append(RateResetMarketActivity.GetRateTypeDescription(SetByFormulaRateType) + ", ");
            }

            if (!string.IsNullOrEmpty(MaximumRateRateType))
            {
                rateTypeString.Append(RateResetMarketActivity.GetRateTypeDescription(MaximumRateRateType) + ", ");
            }

            string rateType = rateTypeString.ToString();

            if (rateType.LastIndexOf(", ") > -1)
            {
                return rateType.Remove(rateType.LastIndexOf(", "));
            }
            else
            {
                return rateType;
            }
        }

        private string GetAuctionParticipantsAsString()
        {
            // This uses the same trailing-separator pattern as GetRateTypesAsString, in the fixed
            // order Program Dealer, Issuer/Conduit Borrower, Investor.
            StringBuilder arsVrdoParticipantString = new StringBuilder();

            if (this.AuctionParticipantDealer)
            {
                arsVrdoParticipantString.Append("Program Dealer, ");
            }

            if (this.AuctionParticipantIssuer)
            {
                arsVrdoParticipantString.Append("Issuer/Conduit Borrower, ");
            }

            if (this.AuctionParticipantCustomer)
            {
                arsVrdoParticipantString.Append("Investor, ");
            }

            string participantType = arsVrdoParticipantString.ToString();

            if (participantType.LastIndexOf(", ") > -1)
            {
                return participantType.Remove(participantType.LastIndexOf(", "));
            }
            else
            {
                return participantType;
            }
        }

        private string GetLiquidityProviders()
        {
            // This uses the same pattern, listing Standby Bond Purchase Agreement, Letter of
            // Credit and Self Liquidity in that order.
            StringBuilder liquidityProviders = new StringBuilder();

            if (this.LiquidityFacilityStandbyBondPurchaseAgreement)
            {
                liquidityProviders.Append("Standby Bond Purchase Agreement, ");
            }

            if (this.LiquidityFacilityLetterOfCredit)
            {
                liquidityProviders.Append("Letter of Credit, ");
            }

            if (this.LiquidityFacilitySelfLiquidity)
            {
                liquidityProviders.Append("Self Liquidity, ");
            }

            string strLiquidityProviders = liquidityProviders.ToString();

            if (strLiquidityProviders.LastIndexOf(", ") > -1)
            {
                return strLiquidityProviders.Remove(strLiquidityProviders.LastIndexOf(", "));
            }
            else
            {
                return strLiquidityProviders;
            }
        }
    }

    /// <summary>
    /// Provides static lookups from a one-letter rate type code to display assets. Each family has
    /// overloads for RateResetMarketActivity, RateReset and the bare code.
    /// </summary>
    [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    public class ARSVRDOTradeTypeImageHelper
    {
        public static string GetImageUrl(RateResetMarketActivity reset)
        {
            // reset must be non-null; an empty or null RateType returns an empty string before the
            // code lookup runs.
            if (!string.IsNullOrEmpty(reset.RateType))
            {
                return GetImageUrl(reset.RateType);
            }

            return string.Empty;
        }

        public static string GetImageUrl(RateReset reset)
        {
            if (!string.IsNullOrEmpty(reset.RateType))
            {
                return GetImageUrl(reset.RateType);
            }

            return string.Empty;
        }

        public static string GetImageUrl(string rateType)
        {
            // Only M, A, R, H and F, in either case, map to a file name, and the case is kept: "a"
            // gives "a.png" and "A" gives "A.png". Any other code gives an empty string.
            switch
                (rateType)
            {
                case "M":
                case "A":
                case "R":
                case "H":
                case "F":
                case "m":
                case "a":
                case "r":
                case "h":
                case "f":
                    {
                        return String.Format("{0}.png", rateType);
                    }
                default:
                    {
                        return string.Empty;
                    }

            }
        }

        public static string GetImageAlt(RateResetMarketActivity reset)
        {
            if (!string.IsNullOrEmpty(reset.RateType))
            {
                return GetImageAlt(reset.RateType);
            }

            return string.Empty;
        }

        public static string GetImageAlt(RateReset reset)
        {
            if (!string.IsNullOrEmpty(reset.RateType))
            {
                return GetImageAlt(reset.RateType);
            }

            return string.Empty;
        }

        public static string GetImageAlt(string rateType)
        {
            // The upper and lower case of each letter share one label, and unknown codes give an
            // empty string.
            switch
                (rateType)
            {
                case "M":
                case "m":
                    {
                        return "Maximum Rate";
                    }
                case "A":
                case "a":
                    {
                        return "Set by Auction";
                    }
                case "R":
                case "r":
                    {
                        return "Set by Agent";
                    }
                case "H":
                case "h":
                    {
                        return "All Hold Rate";
                    }
                case "F":
                case "f":
                    {
                        return "Set by Formula";
                    }
                default:
                    {
                        return string.Empty;
                    }
            }
        }

        public static string GetImageHelp(RateResetMarketActivity reset, string instrumentType)
        {
            if (!string.IsNullOrEmpty(reset.RateType))
            {
                return GetImageHelp(reset.RateType, instrumentType);
            }

            return string.Empty;
        }

        public static string GetImageHelp(RateReset reset, string instrumentType)
        {
            if (!string.IsNullOrEmpty(reset.RateType))
            {
                return GetImageHelp(reset.RateType, instrumentType);
            }

            return string.Empty;
        }

        public static string GetImageHelp(string rateType, string instrumentType)
        {
            // The help strings already contain &quot; entities, so they are ready for HTML output;
            // encoding them again would show the entity text.
            switch (rateType)
            {
                case "M":
                case "m":
                    {
                        // Only the exact text "ARS" selects the program-documents wording; any
                        // other value, including null or a lowercase "ars", gets the VRDO wording.
                        if (instrumentType == "ARS")
                        {
                            return "(M) Maximum Rate – indicates that the interest rate is set at the highest rate allowable under the ARS program documents, typically as a result of a &quot;failed&quot; auction.";
                        }
                        else
                        {
                            return "(M) Maximum Rate – indicates that the interest rate is set at the highest rate allowable as specified in official documents for the VRDO.";
                        }
                    }
                case "A":
                case "a":
                    {
                        return "(A) Set by Auction – indicates that the interest rate reflects the lowest interest rate at which all of the securities that have been offered for sale by current holders of the securities cleared the market, also known as the &quot;clearing rate.&quot;";
                    }
                case "R":
                case "r":
                    {
                        return "(R) Set by Remarketing Agent – indicates that the interest rate was determined by the Remarketing Agent.";
                    }
                case "H":
                case "h":
                    {
                        return "(H) All Hold Rate – indicates that all existing holders in an auction decided to hold at any rate. An all hold rate typically is a multiple of a specific market index as specified under the ARS program documents.";
                    }
                case "F":
                case "f":
                    {
                        return "(F) Set by Formula – indicates that the interest rate was set pursuant to a formula specified in official documents for the VRDO.";
                    }
                default:
                    {
                        return string.Empty;
                    }
            }
        }
    }
}
