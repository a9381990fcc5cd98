/*
 * A serializable state match from a search: name, code and relevance score.
 */
using System;

namespace NorroRen.BusinessModel.Model.Search
{
    [Serializable]
    public class StateSearchItem
    {
        public string StateName { get; set; }
        public string StateCode { get; set; }
        public decimal Score { get; set; }
    }
}
