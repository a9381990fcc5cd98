/*
 * Lists an issuer within a state for JSON output under short keys; MSRBID is left out of the JSON.
 */
using System;
using Newtonsoft.Json;

namespace NorroRen.Business.DataAccess.DTO
{
    [Serializable]
    public class StateIssuer
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("tp")]
        public string IdType { get; set; }

        [JsonProperty("itp")]
        public string IssuerType { get; set; }

        [JsonProperty("nm")]
        public string IssuerName { get; set; }

        [JsonIgnore]
        public string MSRBID { get; set; }
    }
}
