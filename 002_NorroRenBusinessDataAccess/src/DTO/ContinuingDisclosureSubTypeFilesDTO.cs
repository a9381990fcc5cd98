using System;
using NorroRen.BusinessModel.Model;

namespace NorroRen.Business.DataAccess.DTO
{
    /// <summary>
    /// The continuing-disclosure files of one disclosure sub-type.
    /// </summary>
    [Serializable]
    public class ContinuingDisclosureSubTypeFilesDTO
    {
        public ContinuingDisclosureSubType DisclosureSubType { get; set; }
        public bool Expired { get; set; }
    }
}
