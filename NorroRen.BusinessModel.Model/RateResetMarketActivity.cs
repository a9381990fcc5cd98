/*
 * Extends ArsVrdoData with one rate reset record for display: dates, coupon rate, par amount, rate
 * type and bid-to-cover ratio. Display dates prefer the Kbs value and fall back to the Csb value,
 * and the security description is built on the display dated date. Rate type codes are turned into
 * text here and into image URL, alt text and help text by ARSVRDOTradeTypeImageHelper.
 */
using Emma.Common.ARSVRDO;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

namespace NorroRen.BusinessModel.Model
{
    /// <summary>
    /// Rate Reset: Status Received by VRDO Agents from-Paying- Agent
    /// </summary>
    [Serializable]
    public class RateResetMarketActivity : ArsVrdoData
    {
        public DateTime? ResetDateTime { get; set; }
        public int RecordCount { get; set; }

        public string MaturityDescription { get; set; }

        /// <summary>
        /// Gives the same result as MaturityDateKbs ?? MaturityDateCsb, so it is null only when
        /// both are null.
        /// </summary>
        public DateTime? DisplayMaturityDate
        {
            get
            {
                return MaturityDateKbs != null ? MaturityDateKbs : (MaturityDateCsb != null ? MaturityDateCsb : null);
            }
        }
        /// <summary>
        /// Applies the same rule to the dated date: DatedDateKbs ?? DatedDateCsb.
        /// </summary>
        public DateTime? DisplayDatedDate
        {
            get
            {
                return DatedDateKbs != null ? DatedDateKbs : (DatedDateCsb != null ? DatedDateCsb : null);
            }
        }
        public float? CouponRate { get; set; }
        public float? ParAmount { get; set; }
        public string RateType { get; set; }

        public bool Canceled { get; set; }

        /// <summary>
        /// Static form of RateTypeDescription, usable without an instance. The codes h, a, m, f and
        /// r match in any case, other codes give null, and a null code throws because ToLower is
        /// called on it. Keep both switches in step.
        /// </summary>
        public static string GetRateTypeDescription(string rateTypeCode)
        {
            switch (rateTypeCode.ToLower())
            {
                case "h":
                    return "All Hold Rate";
                case "a":
                    return "Set by Auction";
                case "m":
                    return "Maximum Rate";
                case "f":
                    return "Set by Formula";
                case "r":
                    return "Set by Agent";
                default:
                    return null;
            }
        }

        /// <summary>
        /// Applies the same mapping as GetRateTypeDescription to RateType, which must be non-null
        /// when this is read.
        /// </summary>
        public string RateTypeDescription
        {
            get
            {
                switch (RateType.ToLower())
                {
                    case "h":
                        return "All Hold Rate";
                    case "a":
                        return "Set by Auction";
                    case "m":
                        return "Maximum Rate";
                    case "f":
                        return "Set by Formula";
                    case "r":
                        return "Set by Agent";
                    default:
                        return null;
                }
            }
        }

        public string IssuerName { get; set; }
        public string State { get; set; }
        /// <summary>
        /// With a dated date this gives "IssuerName-MaturityDescription (MM/dd/yyyy)", for example
        /// "City-2030 (01/15/2020)". Without one, the part in brackets is dropped.
        /// </summary>
        public string SecurityDescription
        {
            get
            {
                return DisplayDatedDate != null ? String.Format("{0}-{1} ({2})", IssuerName, MaturityDescription, DisplayDatedDate.Value.ToString("MM/dd/yyyy")) : String.Format("{0}-{1}", IssuerName, MaturityDescription);
            }
        }

        public DateTime? MaturityDateCsb { get; set; }
        public DateTime? MaturityDateKbs { get; set; }
        public DateTime? DatedDateKbs { get; set; }
        public DateTime? DatedDateCsb { get; set; }
        public float? BidToCoverRatio { get; set; }

        /// <summary>
        /// Null and -999.99 both display as an empty string. Any other value uses float ToString,
        /// so 2.5 gives "2.5".
        /// </summary>
        public string BidToCoverRatioFormatted
        {
            get { return (((BidToCoverRatio != null) && (BidToCoverRatio != -999.99f)) ? BidToCoverRatio.ToString() : String.Empty); }
        }

        public DateTime? RateEffectiveDate { get; set; }

        #region ImageUrl and Alt Text Properties
        /// <summary>
        /// Each of these properties passes RateType to the helper, and the help text also passes
        /// the string "VRDO".
        /// </summary>
        public string RateTypeImageUrl { get { return ARSVRDOTradeTypeImageHelper.GetImageUrl(RateType); } }
        public string RateTypeImageAlt { get { return ARSVRDOTradeTypeImageHelper.GetImageAlt(RateType); } }
        public string RateTypeImageHelp { get { return ARSVRDOTradeTypeImageHelper.GetImageHelp(RateType, "VRDO"); } }
        #endregion
    }
}
