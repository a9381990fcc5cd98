/*
 * Describes a liquidity facility by its code, expiration date and provider, with JSON property
 * names shortened.
 */
using Newtonsoft.Json;
using System;

namespace NorroRen.BusinessModel.Model
{
    [Serializable]
    public class LiquidityFacility
    {
        public string LiquidityFacilityCode { get; set; }
        /// <summary>
        /// Maps "P" to "SBPA" and "S" to "Self" in any case, and every other code, including empty,
        /// shows "LOC". LiquidityFacilityCode must be non-null.
        /// </summary>
        [JsonProperty("LFDC")]
        public string LiquidityFacilityDisplayCode
        {
            get
            {
                switch (LiquidityFacilityCode.ToUpper())
                {
                    case "P":
                        return "SBPA";
                    case "S":
                        return "Self";
                    default:
                        return "LOC";
                }
            }
        }
        [JsonProperty("LFED")]
        public DateTime? ExpirationDate { get; set; }
        [JsonProperty("LFPI")]
        public string LiquidityFacilityProviderIdentity { get; set; }
    }
}
