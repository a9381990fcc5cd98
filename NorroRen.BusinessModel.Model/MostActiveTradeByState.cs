/*
 * Serializable per-state totals: a NumberofQusips count, par amount and trade count changes given
 * as total, percentage and difference from the previous timeframe, integer masking indicators, and
 * the state abbreviation.
 */
using System;

namespace NorroRen.BusinessModel.Model
{
    [Serializable]
    public class MostActiveTradeByState
    {
        public string State { get; set; }
        public int? NumberofQusips { get; set; }
        /// <summary>
        /// Par amount changes are held as strings, whereas the trade count changes and both
        /// percentages are nullable decimals.
        /// </summary>
        public string ParAmountChangeTotal { get; set; }
        public decimal? ParAmountChangePercentage { get; set; }
        public string ParAmountChangeFromPreviousTimeframe { get; set; }
        public decimal? NumberofTradesChangeTotal { get; set; }
        public decimal? NumberofTradesChangePercentage { get; set; }
        public decimal? NumberofTradesChangeFromPreviousTimeframe { get; set; }
        public int ParChangeMaskingInd { get; set; }
        public int ParMaskingInd { get; set; }
        public string StateAbbreviation { get; set; }
    }
}
