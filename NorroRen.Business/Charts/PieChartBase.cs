/*
 * Base for pie charts drawn straight from statistics. Setting DataSource stores the list, runs the
 * subclass's FilterStats (which may replace the list) and sorts the result with the subclass's
 * comparer. Legend, values, percent labels and tooltips then all walk that one list, so entry i in
 * each describes the same statistic. Title, subtitle and the shared tooltip are always null.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Threading;
using NorroRen.BusinessModel.Model;

namespace NorroRen.Business.Charts
{
    public abstract class PieChartBase : IPieChartSource
    {
        public abstract List<Color> Colors { get; }
        protected List<Statistic> dataSource { get; set; }
        protected abstract IComparer<Statistic> StatsComparer { get; }

        public List<string> LegendText
        {
            get
            {
                TextInfo textInfo = Thread.CurrentThread.CurrentCulture.TextInfo;
                List<string> legendText = new List<string>();

                foreach (Statistic stat in dataSource)
                {
                    var descItem = stat.GetSubCategoryDescriptionItems()[0];
                    string descValue = descItem.Value;

                    // Lowercases, then title-cases with the current culture, so "ABC DEF" shows as
                    // "Abc Def".
                    descValue = textInfo.ToTitleCase(descValue.ToLower());

                    legendText.Add(descValue);
                }

                return legendText;
            }
        }

        public List<double> NumericValues
        {
            get
            {
                List<double> numericValues = new List<double>();
                foreach (Statistic stat in dataSource)
                {
                    numericValues.Add(stat.StatsValue);
                }

                return numericValues;
            }
        }

        public List<Statistic> DataSource
        {
            get { return dataSource; }
            set
            {
                // FilterStats runs before the sort so that statistics it adds, such as a derived
                // OTHER entry, are sorted too. The subclasses here all replace the list through
                // Merge, so the sort does not reorder the caller's list.
                dataSource = value;
                FilterStats();
                dataSource.Sort(StatsComparer);
            }
        }

        public double TotalValue()
        {
            double totalValue = 0;
            foreach (var value in NumericValues)
            {
                double val = (double) value;
                totalValue += val;
            }

            return totalValue;
        }

        public List<string> PieSliceLabel
        {
            get
            {
                var totalValue = TotalValue();
                var pieSliceLabels = new List<string>();

                foreach (var stat in dataSource)
                {
                    // Example: 25 of a total of 80 shows as "31%". A zero total makes the division
                    // NaN or infinity, which is formatted as text.
                    string percentValue = Math.Round((stat.StatsValue/totalValue)*100).ToString("N0");
                    pieSliceLabels.Add(percentValue + "%");
                }

                return pieSliceLabels;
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

        public string ToolTip
        {
            get { return null; }
        }

        protected abstract void FilterStats();

        public List<string> ToolTips
        {
            get
            {
                var toolTips = new List<string>();
                foreach (double v in NumericValues)
                {
                    var d = (double) v;
                    // Whole millions per slice: 12,400,000 becomes 12, shown as "$12 Million"
                    // under en-US currency formatting.
                    string number = Math.Round(d/1000000).ToString("C0") + " Million";
                    toolTips.Add("#LEGENDTEXT:\n" + number + "  (#PERCENT)");
                }

                return toolTips;
            }
        }
    }
}
