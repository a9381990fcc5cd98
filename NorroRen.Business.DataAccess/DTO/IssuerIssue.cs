/*
 * Describes an issue for a JSON payload with short property keys. The raw dated date and
 * description are excluded from the JSON; computed text forms are sent in their place.
 */
using System;
using System.Linq;
using NorroRen.Business.Utility;
using Newtonsoft.Json;

namespace NorroRen.Business.DataAccess.DTO
{
    [Serializable]
    public class IssuerIssue
    {
        [JsonProperty("IID")]
        public string IssueId { get; set; }

        [JsonIgnore]
        public DateTime? DatedDate { get; set; }

        [JsonIgnore]
        public string IssueDesc { get; set; }

        [JsonProperty("IDES")]
        public string SecDesc
        {
            get
            {
                if (string.IsNullOrEmpty(IssueDesc) || IssueDesc.All(c => c == '-' || c == ' '))
                {
                    return null;
                }
                else
                {
                    return IssueDesc;
                }
            }
        }

        [JsonProperty("DDT")]
        public string DatedDateText
        {
            get
            {
                return DatedDate == null ? "-" : DatedDate.Value.ToString("MM/dd/yyyy");
            }
        }

        [JsonProperty("IMI")]
        public string IssueMaturedInd { get; set; }

        [JsonProperty("MINMD")]
        public DateTime? MinMaturityDate { get; set; }

        [JsonProperty("MAXMD")]
        public DateTime? MaxMaturityDate { get; set; }

        [JsonProperty("MDSort")]
        public string MinMaturityDateSort
        {
            get
            {
                return MinMaturityDate.FormatNullable("MM/dd/yyyy");
            }
        }

        [JsonProperty("MDR")]
        public string MaturityDateRange
        {
            get
            {
                if (MinMaturityDate == null && MaxMaturityDate == null)
                    return string.Empty;
                else if (MinMaturityDate == MaxMaturityDate)
                    return MinMaturityDate.FormatNullable("MM/dd/yyyy");
                else
                    return string.Format("{0} to {1}", string.Format("{0:yyyy}", MinMaturityDate), string.Format("{0:yyyy}", MaxMaturityDate));
            }
        }

        [JsonProperty("ITYPE")]
        public string IssueType { get; set; }
    }
}
