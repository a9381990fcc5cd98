/*
 * A serializable trade search response holding the date window and the trade rows, written to JSON
 * as fromDate, toDate and data.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace NorroRen.BusinessModel.Model.Search
{
    [Serializable]
    public class TradeResults
    {
        [JsonProperty("fromDate")]
        public DateTime? FromDate { get; set; }

        [JsonProperty("toDate")]
        public DateTime? ToDate { get; set; }
        
        [JsonProperty("data")]
        public List<SearchResultTrade> TradeData { get; set; }
    }
}
