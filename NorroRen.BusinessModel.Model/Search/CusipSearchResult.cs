/*
 * Two serializable search result rows, one holding a CUSIP-6 value and one a CUSIP-9 value.
 */
using System;

namespace NorroRen.BusinessModel.Model.Search
{
    [Serializable]
    public class Cusip6SearchItem
    {
        public string Cusip6 { get; set; }
    }

    [Serializable]
    public class Cusip9SearchItem
    {
        public string Cusip9 { get; set; }
    }

}
