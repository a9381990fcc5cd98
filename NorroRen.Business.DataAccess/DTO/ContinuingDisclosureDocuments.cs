/*
 * Groups continuing-disclosure submission files with their sub-type file entries; both lists start
 * null.
 */
using System;
using System.Collections.Generic;

namespace NorroRen.Business.DataAccess.DTO
{
    [Serializable]
    public class ContinuingDisclosureDocuments
    {
        public List<ContinuingDisclosureSubmissionFileDTO> AllCdFiles { get; set; }
        public List<ContinuingDisclosureSubTypeFilesDTO> AllCdSubTypes { get; set; }
    }
}
