using System;

namespace NorroRen.BusinessModel.Model
{
    /// <summary>
    /// One alert recently sent to a MyEmma user, as listed on the recent-alerts page.
    /// </summary>
    public class RecentAlertNotification
    {
        public string AlertType { get; set; }
        public string SubmissionType { get; set; }
        public string ShortInstrumentType { get; set; }
        public string SecurityId { get; set; }
        public string IssuerName { get; set; }
        public string LegalIssuerName { get; set; }
        public string IssueDesc { get; set; }
        public string LegalIssueDesc { get; set; }
        public DateTime? LatestAlertDate { get; set; }
    }
}
