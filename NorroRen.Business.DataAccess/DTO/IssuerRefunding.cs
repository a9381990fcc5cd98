/*
 * Describes a refunding file for an issue for JSON output; the posting date is sent only as
 * MM/dd/yyyy text.
 */
using System;
using NorroRen.Business.Utility;
using Newtonsoft.Json;

namespace NorroRen.Business.DataAccess.DTO
{
    [Serializable]
    public class IssuerRefunding
    {
        [JsonProperty("IID")] 
        public string IssueId { get; set; }
        
        [JsonProperty("IDES")]
        public string IssueDesc { get; set; }

        [JsonProperty("FID")]
        public string FileId { get; set; }
        
        [JsonIgnore]
        public DateTime? FilePostingDate { get; set; }

        [JsonProperty("FPDT")]
        public string FilePostingDateText
        {
            get
            {
                return FilePostingDate.FormatNullable("MM/dd/yyyy");
            }
        }
    }
}
