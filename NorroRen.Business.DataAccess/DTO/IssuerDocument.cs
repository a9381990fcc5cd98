/*
 * Describes one file posted for an issuer: its issue, submission, categories and key dates.
 */
using System;

namespace NorroRen.Business.DataAccess.DTO
{
    [Serializable]
    public class IssuerDocument
    {
        public string FileId { get; set; }
        public string IssueId { get; set; }
        public string SubmissionId { get; set; }
        public string IssueDesc { get; set; }
        public string DocCategories { get; set; }
        /// <summary>
        /// Makes the comma list readable: "A,B, C" becomes "A, B,  C", and the double-space pass
        /// turns it into "A, B, C".
        /// </summary>
        public string DocCategoriesText
        {
            get
            {
                return DocCategories.Replace(",", ", ").Replace("  ", " ");
            }
        }
        public DateTime? DatedDate { get; set; }
        public DateTime? MinMaturityDate { get; set; }
        public DateTime? MaxMaturityDate { get; set; }
        public DateTime? FilePostingDate { get; set; }
        public DateTime? LastModifiedDate { get; set; }
    }
}
