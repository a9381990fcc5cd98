/*
 * Shows the average par amount per day for each trade type, built from SUM of PAR statistics.
 * Slice labels, the title and per-slice tooltips all state whole millions.
 */
using System;
using System.Collections.Generic;
using NorroRen.BusinessModel.Model;

namespace NorroRen.Business.Charts
{
    public class AverageParAmountPieChart : AbstractAverageTradeTypePieChart
    {
        public override List<string> PieSliceLabel
        {
            get
            {
                List<string> pieSliceLabels = new List<string>();
                List<double> values = NumericValues;

                for (int i = 0; i < values.Count; i++)
                {
                    // Example: a per-day average of 2,600,000 becomes 3, which "C0" under en-US
                    // shows as "$3" above "Million". An average of 2,500,000 rounds half-to-even
                    // to 2.
                    double d = Math.Round(values[i] / 1000000);
                    pieSliceLabels.Add(d.ToString("C0") + "\nMillion");
                }
                return pieSliceLabels;
            }
        }

        public override bool IncludeStat(Statistic stat)
        {
            return stat.StatsFunction == "SUM" &&
                   stat.StatsItem == "PAR" &&
                   stat.SubCategory != "ALL TRADES";
        }

        public override string ChartTitle
        {
            get
            {
                // Rounds the total of the per-day averages to millions in the same way.
                double d = Math.Round(TotalValue() / 1000000);
                return "Par Amount: " + d.ToString("C0") + " Million";
            }
        }

        public override string SubTitle
        {
            get { return null; }
        }

        public override string ToolTip
        {
            get { return null; }
        }

        public override List<string> ToolTips
        {
            get
            {
                // Builds one tooltip per slice because each one embeds its own amount; the shared
                // ToolTip is null.
                List<string> dynamicToolTips = new List<string>();

                foreach (double v in NumericValues)
                {
                    double d = (double) v;
                    string number = Math.Round(d/1000000).ToString("C0") + " Million";
                    dynamicToolTips.Add("#LEGENDTEXT:\n" + number + "  (#PERCENT)");
                }

                return dynamicToolTips;
            }
        }
    }
}
