/*
 * Holds one audit-trail entry entirely as strings, including TransactionDateTime, so any date
 * formatting or parsing is left to whoever fills or reads it.
 */
using System;
using System.Web;

namespace NorroRen.BusinessModel.Model
{
    [Serializable]
    public class CdAuditTrailModification
    {
        public string TransactionId { get; set; }
        public string SubmissionObject { get; set; }
        public string ActionTaken { get; set; }
        public string AuditDetail { get; set; }
        public string TransactionDateTime { get; set; }
        public string UserId { get; set; }
        public string Modifications { get; set; }
        public string ModificationDetails { get; set; }
    }
}
