/*
 * Award time and first trade time for one issue.
 */
using System;

namespace NorroRen.Business.DataAccess.DTO
{
    [Serializable]
    public class NiidsIssueData
    {
        public string IssueId { get; set; }

        public DateTime? FormalAwardDateTime { get; set; }

        public DateTime? FirstTradeExecDateTime { get; set; }
    }
}
