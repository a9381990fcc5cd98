using NorroRen.BusinessModel.Model;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;

namespace NorroRen.Business.Domain.Formatter
{
    /// <summary>
    /// Used for the display for the MyEMMA Recent Alerts Secton
    /// </summary>
    public class RecentAlertsDisplay
    {
        /// <summary>
        /// Example:     
        ///     State of California
        ///     (Capital Improvement Project Bonds 2010 Series C (Safe, Clean, and Reliable Water, Flood Protection, River/Coastal Protection, and Disaster Relief Projects)) 
        ///         - CUSIP 942277436
        /// </summary>
        [JsonProperty("SD")]
        public string SecurityDescText { get; set; }

        /// <summary>
        /// Link to SIA page
        /// </summary>
        [JsonProperty("SU")]
        public string SecurityURL { get; set; }

        /// <summary>
        /// Example:  02/23/2017
        /// </summary>
        [JsonProperty("PD")]
        public string LatestAlertDateText { get; set; }

        /// <summary>
        /// Example:  Rating
        /// </summary>
        [JsonProperty("AT")]
        public string AlertTypeText { get; set; }

        /// <summary>
        /// Needed for JSON deserialization and for calling FormatAlertNotifications.
        /// </summary>
        public RecentAlertsDisplay()
        { }

        /// <summary>
        /// All four texts come from RecentAlertNotificationFormatter, so display wording is decided
        /// there.
        /// </summary>
        public RecentAlertsDisplay(RecentAlertNotification alertNotification)
        {
            SecurityDescText = RecentAlertNotificationFormatter.SecurityDescText(alertNotification);
            SecurityURL = RecentAlertNotificationFormatter.SecurityUrl(alertNotification);
            LatestAlertDateText = RecentAlertNotificationFormatter.LatestAlertDateText(alertNotification);
            AlertTypeText = RecentAlertNotificationFormatter.AlertTypeText(alertNotification);
        }

        /// <summary>
        /// Uses no instance state. A null list throws, and an empty list returns an empty list.
        /// </summary>
        public List<RecentAlertsDisplay> FormatAlertNotifications(List<RecentAlertNotification> alertNotifications)
        {
            List<RecentAlertsDisplay> displayFormatted = alertNotifications.Select(alert => new RecentAlertsDisplay(alert)).ToList();
            return displayFormatted;
        }
    }

    /// <summary>
    /// Response envelope for the recent alerts. The Data items serialize under the short JSON names
    /// SD, SU, PD and AT, so renaming those attributes changes the payload clients read.
    /// </summary>
    public class RecentAlertsData
    {
        public string Status { get; set; }
        public string Msg { get; set; }
        public List<RecentAlertsDisplay> Data { get; set; }
    }
}
