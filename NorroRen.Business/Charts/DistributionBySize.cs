/*
 * Builds trade-size pie charts whose slices are PAR statistics of one function, chosen by the
 * subclass: COUNT or SUM. Setting DataSource filters, merges and sorts the list. Legend, values,
 * percent labels and display values all walk the resulting list, so entry i in each refers to the
 * same statistic. The two subclasses differ only in function and tooltips.
 */
using System.Collections.Generic;
using System.Drawing;
using NorroRen.BusinessModel.Model;
using System;

namespace NorroRen.Business.Charts
{
    public abstract class TradeSizePieChartBase : IPieChartSource
    {
        private List<Statistic> _dataSource;

        protected abstract string StatsFunction { get; }

        public List<Statistic> DataSource
        {
            get { return _dataSource; }
            set
            {
                // FindAll returns a new list, so the sort below leaves the caller's list order
                // alone. Merge, however, adds values into the first matching Statistic objects,
                // which the caller still holds. Reading StatsFunction inside the filter calls the
                // subclass's property.
                _dataSource = value.FindAll(s => s.StatsFunction == StatsFunction &&
                                                 s.StatsItem == "PAR");
                _dataSource = StatisticHelper.Merge(_dataSource);
                _dataSource.Sort(new Statistic.SortOrderComparer());
            }
        }

        public List<string> LegendText
        {
            get
            {
                var legendText = new List<string>();
                foreach (Statistic stat in _dataSource)
                {
                    // Reads the first description item, so each statistic's description needs at
                    // least one item.
                    var descItem = stat.GetSubCategoryDescriptionItems()[0];
                    var descValue = descItem.Value;

                    legendText.Add(descValue);
                }
                return legendText;
            }
        }

        public List<Color> Colors
        {
            get { return null; }
        }

        public List<string> PieSliceLabel
        {
            get
            {
                var totalValue = TotalValue();
                var pieSliceLabels = new List<string>();
                for (var i = 0; i < NumericValues.Count; i++)
                {
                    // Example: 25 of a total of 80 is 31.25, shown as "31%". Rounded percents may
                    // not add up to 100. A zero total gives NaN or infinity, which is formatted as
                    // text rather than throwing.
                    string percentValue = Math.Round((NumericValues[i]/totalValue)*100).ToString("N0");
                    pieSliceLabels.Add(percentValue + "%");
                }

                return pieSliceLabels;
            }
        }

        public List<double> NumericValues
        {
            get
            {
                List<double> numericValues = new List<double>();
                foreach (Statistic stat in _dataSource)
                {
                    numericValues.Add(stat.StatsValue);
                }

                return numericValues;
            }
        }

        public List<String> DisplayValues
        {
            get
            {
                double totalValue = TotalValue();
                List<String> displayValues = new List<String>();

                foreach (Statistic stat in _dataSource)
                {
                    var descItem = stat.GetSubCategoryDescriptionItems()[0];
                    string descValue = descItem.Value;
                    // Joins description and percent, so a description "A" at 31.25% gives "A 31%".
                    string percentValue = Math.Round((stat.StatsValue/totalValue)*100).ToString("N0");

                    displayValues.Add(descValue + " " + percentValue + "%");
                }

                return displayValues;
            }
        }

        public string ChartTitle
        {
            get { return null; }
        }

        public string SubTitle
        {
            get { return null; }
        }

        public double TotalValue()
        {
            double totalValue = 0;
            foreach (var value in NumericValues)
            {
                double val = (double) value;
                totalValue += val;
            }

            // This is an unrounded sum, unlike the per-day average charts.
            return totalValue;
        }

        public abstract string ToolTip { get; }
        public abstract List<string> ToolTips { get; }
    }

    public class DistributionByNumberOfTradesPieChart : TradeSizePieChartBase
    {
        public override string ToolTip
        {
            // A shared template for every slice with a #VAL{N0} token; ToolTips returns an empty
            // list rather than null.
            get { return "#LEGENDTEXT:\n #VAL{N0}  (#PERCENT)"; }
        }

        public override List<string> ToolTips
        {
            get
            {
                return new List<string>();
            }
        }

        protected override string StatsFunction
        {
            get { return "COUNT"; }
        }
    }

    public class DistributionByParAmountTradedPieChart : TradeSizePieChartBase
    {
        public override string ToolTip
        {
            get { return null; }
        }

        public override List<string> ToolTips
        {
            get
            {
                // One tooltip per slice in whole millions, so 12,400,000 becomes "$12 Million"
                // under en-US formatting.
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

        protected override string StatsFunction
        {
            get { return "SUM"; }
        }
    }
}
