/*
 * Collects fixed codes used by the model and turns stored codes into display text. CUSIP status
 * codes and underwriting-spread indicators are resolved by direct string comparison. The OS and
 * POS lookups scan a freshly built list of ListItem entries and return the text of the item whose
 * value matches. Unmatched codes resolve to an empty string rather than an error.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Web.UI.WebControls;
using NorroRen.BusinessModel.Model;

namespace NorroRen.BusinessModel.Model
{
    public class MiscellaneousCodes
    {
        public const string SHORT_DOCUMENT_NOT_PROVIDED = "Document required to be submitted is not available for submission notwithstanding the remarketing agent's best efforts to obtain such document";

        public class CusipStatusCodes
        {
            public const string Remarketed = "REMARKETED";
            public const string NotRemarketed = "NOTREMARKETED";
            public const string Underwritten = "UW";
            public const string UnderwrittenAndOnIssue = "UWONISSUE";
            public const string PartiallyUnderwritten = "PARTUW";
            public const string NotUnderwritten = "NOTTUW";
            public const string NotOnIssue = "NOTONISSUE";
            public const string NotUsed = "NOTUSED";

            /// <summary>
            /// For issuer-submitted records, both UWONISSUE and UW become "Underwritten/On Issue";
            /// otherwise UW stays "Underwritten". So "uw" gives "Underwritten/On Issue" when
            /// isIssuerSubmitted is true and "Underwritten" when it is false. A null status gives
            /// "Underwritten" only on the non-issuer path, because the issuer path calls Equals on
            /// it directly.
            /// </summary>
            [ExcludeFromCodeCoverage]
            public static string ResolveCusipStatusFromCode(string cusipStatus, bool isIssuerSubmitted=false)
            {
                if (isIssuerSubmitted)
                {
                    return cusipStatus.Equals(UnderwrittenAndOnIssue, StringComparison.InvariantCultureIgnoreCase)
                            || cusipStatus.Equals(Underwritten, StringComparison.InvariantCultureIgnoreCase)
                        ? "Underwritten/On Issue"
                        : ResolveDefaultCodes(cusipStatus);
                }
                else
                {
                    return cusipStatus == null ? "Underwritten" : ResolveDefaultCodes(cusipStatus);
                }
            }

            /// <summary>
            /// Checks each known code in turn, ignoring case, and returns its label. An unknown
            /// code gives string.Empty, and callers must pass a non-null value.
            /// </summary>
            [ExcludeFromCodeCoverage]
            private static string ResolveDefaultCodes(string cusipStatus)
            {
                if (cusipStatus.Equals(UnderwrittenAndOnIssue, StringComparison.InvariantCultureIgnoreCase))
                    return "Underwritten/On Issue";

                if (cusipStatus.Equals(Underwritten, StringComparison.InvariantCultureIgnoreCase))
                    return "Underwritten";

                if (cusipStatus.Equals(PartiallyUnderwritten, StringComparison.InvariantCultureIgnoreCase))
                    return "Partially Underwritten";

                if (cusipStatus.Equals(NotOnIssue, StringComparison.InvariantCultureIgnoreCase))
                    return "Not On Issue";

                if (cusipStatus.Equals(NotUsed, StringComparison.InvariantCultureIgnoreCase))
                    return "Not Used";

                if (cusipStatus.Equals(Remarketed, StringComparison.InvariantCultureIgnoreCase))
                    return "Remarketed";

                if (cusipStatus.Equals(NotRemarketed, StringComparison.InvariantCultureIgnoreCase))
                    return "Not Remarketed";

                if (cusipStatus.Equals(NotUnderwritten, StringComparison.InvariantCultureIgnoreCase))
                    return "Not Underwritten";

                return string.Empty;
            }
        }

        public class ResolveUnderwritingSpreadDisclosureIndicator
        {
            public const string Disclosed = "DISCLOSED";
            public const string NotDisclosed = "NOTDISCLOSED";

            /// <summary>
            /// Unlike the CUSIP codes, this comparison is exact and case-sensitive, so "disclosed"
            /// gives an empty string.
            /// </summary>
            public static string UnderwritingSpreadDisclosureIndicator(string indicatorCode)
            {
                if (indicatorCode == Disclosed)
                    return "Disclosed in Official Statement";
                else if (indicatorCode == NotDisclosed)
                    return "Not Disclosed - Competitive Sale";
                return string.Empty;
            }
        }

        public class OsAvailibilityStatuses
        {
            /// <summary>
            /// Builds a new list on every call. The first entry is a prompt with a null value, and
            /// the codes "1" to "6" carry the statuses.
            /// </summary>
            public static List<ListItem> OsAvailibityDropDownList()
            {
                return new List<ListItem>{
                    new ListItem("Select OS Availability Status",null),
                    new ListItem("OS Not Available at Closing","1"),
                    new ListItem("OS Available Only From Underwriter - 15c212 Exempt Limited Offering","2"),
                    new ListItem("OS Not Produced - 15c212 Exempt Limited Offering","3"),
                    new ListItem("OS Not Produced - 15c212 Exempt Short Term Offering","4"),
                    new ListItem("OS Not Produced - 15c212 Exempt Putable Offering","5"),
                    new ListItem("OS Not Produced - 15c212 Exempt Small Offering","6"),
                };
            }
        }

        /// <summary>
        /// Returns the text of the first item whose value equals the input exactly, so "3" gives
        /// "OS Not Produced - 15c212 Exempt Limited Offering". Null or empty input, and unknown
        /// codes, give string.Empty.
        /// </summary>
        [ExcludeFromCodeCoverage]
        public static string ResolveOSAvailability(string OSAvailabilityValue)
        {
            var availibiltyTextString = string.Empty;
            foreach (ListItem item in OsAvailibilityStatuses.OsAvailibityDropDownList())
            {
                if (!String.IsNullOrEmpty(OSAvailabilityValue) && OSAvailabilityValue.Equals(item.Value))
                {
                    availibiltyTextString = item.Text;
                    break;
                }
            }
            return availibiltyTextString;
        }

        public class POsAvailibilityStatuses
        {
            public const string POSSubmitted = "SUBMITTED";
            public const string NoPOSPrepared = "NOTPREPARED";

            /// <summary>
            /// The list order sets the drop-down order. The values are the constants above, so
            /// ResolvePOSAvailability maps "SUBMITTED" back to "POS Submitted".
            /// </summary>
            public static List<ListItem> StatusDropDownList()
            {
                return new List<ListItem>
                {
                    new ListItem("No POS Prepared",NoPOSPrepared),
                    new ListItem("POS Submitted", POSSubmitted)
                };
            }
        }

        /// <summary>
        /// Uses the same lookup as ResolveOSAvailability over the POS list. The match is
        /// case-sensitive, so "submitted" gives string.Empty.
        /// </summary>
        [ExcludeFromCodeCoverage]
        public static string ResolvePOSAvailability(string POSAvailabilityValue)
        {
            var availibiltyTextString = string.Empty;
            foreach (ListItem item in POsAvailibilityStatuses.StatusDropDownList())
            {
                if (!String.IsNullOrEmpty(POSAvailabilityValue) && POSAvailabilityValue.Equals(item.Value))
                {
                    availibiltyTextString = item.Text;
                    break;
                }
            }
            return availibiltyTextString;
        }
    }
}
