// Stand-in for the outside Emma.NonSubmissionCommon library (namespace .Model): a row of the
// site-to-site replication queue, which names a changed table row for the other site to copy.
using System;

namespace Emma.NonSubmissionCommon.Model
{
    public enum Site2SiteHistoryStatus
    {
        Empty,
        PENDING,
        Queued,
        Inserted
    }

    public class Site2SiteHistory
    {
        public string TableName { get; set; }
        public string UniqueId { get; set; }
        public bool DeleteFlag { get; set; }
        public Site2SiteHistoryStatus Status { get; set; }
        public string UpdateUser { get; set; }
        public DateTime UpdateDateTime { get; set; }
    }
}
