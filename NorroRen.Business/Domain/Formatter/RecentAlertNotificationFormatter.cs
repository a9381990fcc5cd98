/*
 * Extension methods on RecentAlertNotification that turn one alert into the strings an alert list
 * shows: a relative link to the security's page, a label for the alert type, the alert date and a
 * security description. All of them read only the notification. The type-based ones share the
 * alert-type constants below, which are compared with case-sensitive ordinal string equality, so a
 * code that differs only in case falls to the default branch.
 */
using System;
using System.Web;

using NorroRen.BusinessModel.Model;
using NorroRen.Business.Utility;

namespace NorroRen.Business.Domain.Formatter
{
    public static class RecentAlertNotificationFormatter
    {
        /// <summary>
        /// AlertTypeText gives a label to each of these eight codes, SecurityUrl special-cases only
        /// TRADE and 529, and SecurityDescText only 529.
        /// </summary>
        private const string TRADEALERTTYPE = "TRADE";
        private const string CONTINUINGDISCLOSUREDOCUMENTALERTTYPE = "EVENT";
        private const string FINANCIALDISCLOSUREDOCUMENTALERTTYPE= "FINANCIAL";
        private const string ABSDOCUMENTALERTTYPE = "ABS";
        private const string PRIMARYMARKETDOCUMENTALERTTYPE = "PRIMARY";
        private const string VARIABLERATEDOCUMENTALERTTYPE = "SHORT";
        private const string UNDISCLOSEDORGDOCUMENTALERTTYPE = "UNDISCLOSED";
        private const string PLAN529ALERTTYPE = "529";

        /// <summary>
        /// Trade and 529 alerts are routed by AlertType, and every other alert is routed by
        /// SubmissionType. A submission type other than PM, AR, CD or AV yields an empty string.
        /// Security detail links carry the encrypted CUSIP, while the 529 link carries SecurityId
        /// as it is.
        /// </summary>
        public static string SecurityUrl(this RecentAlertNotification alertNotification)
        {
            if (alertNotification.AlertType == TRADEALERTTYPE)
            {
                return String.Format("../Security/Details/{0}?tab=tabTradeActivity", CusipNumberEncryptor.EncryptCusip(alertNotification.SecurityId));
            }
            else if (alertNotification.AlertType == PLAN529ALERTTYPE)
            {
                return String.Format("../IssueView/Plan529OrMFSDetails.aspx?id={0}&issueType=529", alertNotification.SecurityId);
            }
            else
            {
                switch (alertNotification.SubmissionType)
                {
                    case "PM":
                        return String.Format("../Security/Details/{0}", CusipNumberEncryptor.EncryptCusip(alertNotification.SecurityId));
                    case "AR":
                    case "CD":
                        return String.Format("../Security/Details/{0}?tab=tabDisclosureDocuments", CusipNumberEncryptor.EncryptCusip(alertNotification.SecurityId));
                    case "AV":
                        // AV submissions split on ShortInstrumentType: ARS goes to the auction
                        // tab, and any other value, including null, goes to the VRDO tab.
                        if (alertNotification.ShortInstrumentType == "ARS")
                        {
                            return String.Format("../Security/Details/{0}?tab=tabAuction", CusipNumberEncryptor.EncryptCusip(alertNotification.SecurityId));
                        }
                        else
                        {
                            return String.Format("../Security/Details/{0}?tab=tabVRDO", CusipNumberEncryptor.EncryptCusip(alertNotification.SecurityId));
                        }
                    default:
                        break;
                }

                return string.Empty;
            }
    
        }

        /// <summary>
        /// Four disclosure codes share one label. An unknown or null AlertType returns an empty
        /// string rather than throwing.
        /// </summary>
        public static string AlertTypeText(this RecentAlertNotification alertNotification)
        {
            switch (alertNotification.AlertType)
            {
                case TRADEALERTTYPE :
                    return "Trade Alert";
                case CONTINUINGDISCLOSUREDOCUMENTALERTTYPE:
                case FINANCIALDISCLOSUREDOCUMENTALERTTYPE:
                case ABSDOCUMENTALERTTYPE:
                case UNDISCLOSEDORGDOCUMENTALERTTYPE:
                     return "Continuing Disclosure Document";
                        
                case PRIMARYMARKETDOCUMENTALERTTYPE:
                    return "Primary Market Document";
                case VARIABLERATEDOCUMENTALERTTYPE:
                    return "Variable Rate Security Document";
                case PLAN529ALERTTYPE:
                    return "529 Savings Plan Document";
                default:
                    return string.Empty;
            }
        }

        public static string LatestAlertDateText(this RecentAlertNotification alertNotification)
        {
            // Requires LatestAlertDate to have a value, because Value on a null date throws
            // InvalidOperationException. The '/' in the format is replaced by the current
            // culture's date separator.
            return alertNotification.LatestAlertDate.Value.ToString("MM/dd/yyyy");
        }

        /// <summary>
        /// 529 alerts return IssueDesc unchanged, which can be null or empty. Other alerts try the
        /// legal issuer name and description first, then the plain issuer name and description, and
        /// finally fall back to a fixed placeholder.
        /// </summary>
        public static string SecurityDescText(this RecentAlertNotification alertNotification)
        {
            if (alertNotification.AlertType == PLAN529ALERTTYPE)
            {
                return alertNotification.IssueDesc;
            }
            else
            {
                string issue = null;

                // Two present parts are joined with ' / '. With one part missing, the space join
                // plus Trim leaves only the other part: LegalIssuerName 'City' with LegalIssueDesc
                // null gives 'City'. Both missing give an empty string, which triggers the
                // fallback below.
                if (!String.IsNullOrEmpty(alertNotification.LegalIssuerName) && !String.IsNullOrEmpty(alertNotification.LegalIssueDesc))
                {
                    issue = String.Format("{0} / {1}", alertNotification.LegalIssuerName, alertNotification.LegalIssueDesc).Trim();
                }
                else
                {
                    issue = String.Format("{0} {1}", alertNotification.LegalIssuerName, alertNotification.LegalIssueDesc).Trim();
                }

                if (String.IsNullOrEmpty(issue))
                {
                    if (!String.IsNullOrEmpty(alertNotification.IssuerName) && !String.IsNullOrEmpty(alertNotification.IssueDesc))
                    {
                        issue = String.Format("{0} / {1}", alertNotification.IssuerName, alertNotification.IssueDesc).Trim();
                    }
                    else
                    {
                        issue = String.Format("{0} {1}", alertNotification.IssuerName, alertNotification.IssueDesc).Trim();
                    }
                }

                if (!String.IsNullOrEmpty(issue))
                {
                    return issue;    
                }
                else
                {
                    // The placeholder is HTML-encoded so that its angle brackets render as text
                    // when written into a page.
                    return HttpUtility.HtmlEncode("<no security description>");
                }
            }
        }
    }
}
