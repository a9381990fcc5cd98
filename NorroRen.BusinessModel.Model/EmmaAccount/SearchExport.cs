/*
 * Records one search export for an account: when it ran and who updated it, the criteria text,
 * search name, row count, export id and an unsaved flag. The constructor creates UniqueCusips
 * empty, so callers can add to it without a null check.
 */
using System;
using System.Collections.Generic;

namespace NorroRen.BusinessModel.Model.EmmaAccount
{
    [Serializable]
    public class SearchExport
    {
        public DateTime ExportDate { get; set; }
        public bool UnsavedExportIndicator { get; set; }
        public string Criteria { get; set; }
        public string SearchName { get; set; }
        public string UpdateUser { get; set; }
        public DateTime UpdateDate { get; set; }
        public int RowCount { get; set; }

        public string AccountId { get; set; }

        public List<string> UniqueCusips { get; set; }

        public string ExportId { get; set; }
        public SearchExport()
        {
            UniqueCusips = new List<string>();
        }
    }
}
