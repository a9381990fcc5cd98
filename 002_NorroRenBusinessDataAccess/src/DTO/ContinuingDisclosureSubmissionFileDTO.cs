using System;
using NorroRen.BusinessModel.Model;

namespace NorroRen.Business.DataAccess.DTO
{
    /// <summary>
    /// One continuing-disclosure file with the disclosure data and type of the submission it
    /// belongs to.
    /// </summary>
    [Serializable]
    public class ContinuingDisclosureSubmissionFileDTO
    {
        public ContinuingDisclosureData DisclosureData { get; set; }
        public ContinuingDisclosureType DisclosureType { get; set; }
        public SubmissionFile SubmissionFile { get; set; }
        public string TorrotoId { get; set; }
        public DateTime? LastModifiedDate { get; set; }
        public DateTime? OriginalPostingDate { get; set; }
    }
}
