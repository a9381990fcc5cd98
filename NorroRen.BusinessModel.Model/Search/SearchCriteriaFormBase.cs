/*
 * Keeps a date range and a page number for a search, and works out the row window for that page
 * through SearchHelper each time a bound is read.
 */
using System;
using NorroRen.BusinessModel.Validation;

namespace NorroRen.BusinessModel.Model.Search
{
    [Serializable]
    public class SearchCriteriaFormBase
    {
        private int _pageNum;

        public DateTime? BeginDate { get; set; }
        public DateTime? EndDate { get; set; }

        /// <summary>
        /// This property can only be set. Until it is set, the row bounds use the field's default
        /// of 0.
        /// </summary>
        public int PageNum
        {
            set
            {
                _pageNum = value;
            }
        }

        public int MinRowNum
        {
            get { return SearchHelper.GetMinRowNum(this._pageNum); }
        }

        public int MaxRowNum
        {
            get { return SearchHelper.GetMaxRowNum(this._pageNum); }
        }
    }
}
