/*
 * Describes a presale submission for JSON output, sending dates only as preformatted text under
 * short keys.
 */
using System;
using NorroRen.Business.Utility;
using Newtonsoft.Json;

namespace NorroRen.Business.DataAccess.DTO
{
    [Serializable]
    public class IssuerPresale
    {
        [JsonProperty("SID")]
        public string SubmissionId { get; set; }
        [JsonProperty("IDES")]
        public string IssueDesc { get; set; }

        [JsonIgnore]
        public DateTime? FilePostingDate { get; set; }

        [JsonProperty("FPDT")]
        public string FilePostingDateText
        {
            get
            {
                return FilePostingDate.FormatNullable("MM/dd/yyyy : hh:mm tt");
            }
        }

        [JsonIgnore]
        public DateTime? DatedDate{ get; set; }

        [JsonProperty("DDT")]
        public string DatedDateText
        {
            get
            {
                return DatedDate.FormatNullable("MM/dd/yyyy");
            }
        }
    }
}
