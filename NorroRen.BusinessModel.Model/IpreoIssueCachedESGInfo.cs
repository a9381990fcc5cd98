/*
 * Serializable record linking an ESGType value to an issue key number, a series id and a Cusip9s
 * string list, which stays null until assigned.
 */
using System;
using System.Collections.Generic;

namespace NorroRen.BusinessModel.Model
{
    [Serializable]
    public class IpreoIssueCachedESGInfo
    {
        public String ESGType { get; set; }
        public List<string> Cusip9s { get; set; }
        public string IssueKeyNumber { get; set; }
        public string SeriesId { get; set; }
    }
}
