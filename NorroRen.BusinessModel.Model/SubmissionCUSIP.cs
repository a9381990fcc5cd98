/*
 * Links a 9-character CUSIP to its submission, transaction, status, maturity date and owning
 * submitter security. Instances sort by ValidCUSIP9 through IComparable.
 */
using System;

namespace NorroRen.BusinessModel.Model
{
    [Serializable]
    public class SubmissionCUSIP : IComparable<SubmissionCUSIP>
    {
        public string SubmissionId { get; set; }
        public string TransactionId { get; set; }

        public SubmissionCUSIP(string validCUSIP9, string status)
        {
            ValidCUSIP9 = validCUSIP9;
            Status = status;
        }

        public SubmissionCUSIP(string validCUSIP9)
        {
            ValidCUSIP9 = validCUSIP9;
        }

        public SubmissionCUSIP() { }
        
        public string ValidCUSIP9 { get; set; }

        public string Status { get; set; }

        public DateTime? MaturityDate { get; set; }

        public SubmitterSecurity SubmitterSecurityReference { get; set; }

        /// <summary>
        /// Uses string.CompareTo, which compares by the current culture. A null ValidCUSIP9 on this
        /// instance, or a null other, throws.
        /// </summary>
        public int CompareTo(SubmissionCUSIP other)
        {
            return ValidCUSIP9.CompareTo(other.ValidCUSIP9);
        }
    }
}
