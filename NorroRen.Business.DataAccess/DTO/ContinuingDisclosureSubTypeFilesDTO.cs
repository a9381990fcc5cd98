using System;
using System.Collections.Generic;
using NorroRen.BusinessModel.Model;

namespace NorroRen.Business.DataAccess.DTO
{
    /// <summary>
    /// The continuing-disclosure files of one disclosure sub-type.
    /// </summary>
    [Serializable]
    public class ContinuingDisclosureSubTypeFilesDTO : IComparable
    {
        public ContinuingDisclosureSubTypeFilesDTO()
        {
            CDFileDTOList = new List<ContinuingDisclosureSubmissionFileDTO>();
        }

        public ContinuingDisclosureSubType DisclosureSubType { get; set; }
        public bool Expired { get { return CategoryActiveToDate.HasValue && CategoryActiveToDate < DateTime.Now; } }
        public ContinuingDisclosureType DisclosureType { get; set; }
        public string OtherText { get; set; }
        public string DisclosureSubTypeShortText { get; set; }
        public DateTime? CategoryActiveToDate { get; set; }
        public List<ContinuingDisclosureSubmissionFileDTO> CDFileDTOList { get; set; }

        /// <summary>
        /// Groups sort by disclosure type, then by the sub-type's short text, the order in which
        /// the categories are listed.
        /// </summary>
        public int CompareTo(object obj)
        {
            var other = (ContinuingDisclosureSubTypeFilesDTO)obj;
            var byType = DisclosureType.CompareTo(other.DisclosureType);
            return byType != 0 ? byType : string.Compare(DisclosureSubTypeShortText, other.DisclosureSubTypeShortText, StringComparison.CurrentCulture);
        }
    }
}
