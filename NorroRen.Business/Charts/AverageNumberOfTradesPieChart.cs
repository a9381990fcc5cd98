/*
 * Shows the average number of trades per day for each trade type, using the base class's per-day
 * averages for slice labels and a title that adds them up.
 */
using System;
using System.Collections.Generic;
using NorroRen.BusinessModel.Model;

namespace NorroRen.Business.Charts
{
    public class AverageNumberOfTradesPieChart : AbstractAverageTradeTypePieChart
    {
        public override List<string> PieSliceLabel
        {
            get
            {
                List<string> pieSliceLabels = new List<string>();
                List<double> values = NumericValues;

                for (int i = 0; i < values.Count; i++)
                {
                    // Values are already whole, so this second rounding changes nothing. "N0" adds
                    // culture group separators, so 1234 shows as "1,234" under en-US.
                    pieSliceLabels.Add(Math.Round(values[i]).ToString("N0"));
                }
                return pieSliceLabels;
            }
        }

        public override string ChartTitle
        {
            get { return "Number of Trades: " + Math.Round(TotalValue()).ToString("N0"); }
        }

        public override string SubTitle
        {
            get { return null; }
        }

        #region IPieChartSource Members

        public override bool IncludeStat(Statistic stat)
        {
            return stat.StatsFunction == "COUNT" &&
                   stat.StatsItem == "TRADE" &&
                   stat.SubCategory != "ALL TRADES";
        }

        public override string ToolTip
        {
            // One template serves every slice, with the #-tokens left as literal text; ToolTips
            // returns null.
            get { return "#LEGENDTEXT:\n #LABEL  (#PERCENT)"; }
        }

        public override List<string> ToolTips
        {
            get
            {
                return null;
            }
        }

        #endregion
    }
}
