/*
 * One trade row for JSON output. Raw values sit in typed properties, and read-only text properties
 * format them under short JSON names such as TT, TA and PX. RTRSCtrlNum and the calculation date
 * and price are left out of the JSON, and the control number serves as the trade's identity in
 * SearchResultTradeComparer.
 */
using System;
using NorroRen.Business.Utility;
using Newtonsoft.Json;

namespace NorroRen.BusinessModel.Model.Search
{
    [Serializable]
    public class SearchResultTrade
    {
        [JsonIgnore]
        public string RTRSCtrlNum { get; set; }

        [JsonProperty("TT")]
        public string TradeTypeText
        {
            get
            {
                // S maps to customer bought, D to inter-dealer and P to customer sold. Any other
                // code, null included, gives an empty string.
                switch (TradeType)
                {
                    case "S":
                        return "Customer bought";
                    case "D":
                        return "Inter-dealer trade";
                    case "P":
                        return "Customer sold";
                    default:
                        return String.Empty;
                }
            }
        }

        public string TradeType { get; set; }

        public double? TradeAmount { get; set; }

        public double? InterestRate { get; set; }

        [JsonProperty("TA")]
        public string TradeAmountText
        {
            get
            {
                // A stored amount of -1 is shown as "MM+" instead of a dollar figure. Every other
                // value goes to FormatNullable with a whole-dollar pattern.
                if (TradeAmount == -1 && TradeAmount != null)
                {
                    return "MM+";
                }
                return TradeAmount.FormatNullable("$#,##0");
            }
        }

        public double? Price { get; set; }

        [JsonProperty("PX")]
        public string PriceText
        {
            // In a .NET custom format, the backslash makes % print literally, so the value is not
            // multiplied by 100.
            get { return Price.FormatNullable("#.###\\%"); }
        }

        [JsonProperty("YX")]
        public string YieldText
        {
            get { return Yield.FormatNullable("#.###\\%"); }
        }

        public double? Yield { get; set; }

        public DateTime? TradeDateTime { get; set; }

        [JsonProperty("TDT")]
        public string TradeDateTimeText
        {
            get { return TradeDateTime.FormatNullable("MM/dd/yyyy hh:mm:ss tt"); }
        }

        [JsonProperty("SIT")]
        public string SecurityIdText { get; set; }

        [JsonProperty("SDT")]
        public string SecurityDescriptionText { get; set; }

        [JsonProperty("MDT")]
        public string MaturityDateText { get; set; }
        
        [JsonProperty("IR")]
        public string InterestRateText { get; set; }
        
        [JsonProperty("WI")]
        public string WhenIssuedInd { get; set; }

        [JsonProperty("BI")]
        public string BrokersBrokerInd { get; set; }

        [JsonProperty("PI")]
        public string WeightedPriceInd { get; set; }

        [JsonProperty("LI")]
        public string LOPTInd { get; set; }

        [JsonProperty("AT")]
        public string ATSInd { get; set; }

        [JsonProperty("NT")]
        public string NTBCInd { get; set; }

        [JsonProperty("UI")]
        public string UnableToValidateInd { get; set; }
        
        [JsonProperty("SDL")]
        public string SecurityDetailsLink { get; set; }        
        
        [JsonProperty("CT")]
        public string CalcType { get; set; }
        
        [JsonIgnore]
        public DateTime? CalcDate { get; set; }

        [JsonIgnore]
        public decimal? CalcPrice { get; set; }

        [JsonProperty("CDP")]
        public string CalcDatePrice
        {
            // A missing date gives the price alone, and a missing price gives the date alone. With
            // both set, it gives the date, an HTML line break, then "@ price".
            get
            {
                if (!CalcDate.HasValue) return CalcPrice.FormatNullable("##.###");
                if (!CalcPrice.HasValue) return CalcDate.FormatNullable("MM/dd/yyyy");                

                return $"{CalcDate.FormatNullable("MM/dd/yyyy")} <BR/>@ {CalcPrice.FormatNullable("##.###")}";
            }
        }
    }
}
