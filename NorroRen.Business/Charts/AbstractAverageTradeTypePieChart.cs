/*
 * Builds a pie chart of per-day averages by trade type from a statistics list. Setting DataSource
 * sorts the list, sums StatsValue per SubCategory for the statistics the subclass's IncludeStat
 * accepts, and clears the cached day list. NumericValues divides each sum by the count of distinct
 * begin dates. LegendText reads the same totals, so legend entry i names value i.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using System.Drawing;
using NorroRen.BusinessModel.Model;

namespace NorroRen.Business.Charts
{
    public abstract class AbstractAverageTradeTypePieChart : IPieChartSource
    {
        protected Dictionary<string, double> _tradeTypeTotals;
        protected List<Statistic> _dataSource;
        private List<DateTime> _distinctDays;

        public List<Color> Colors
        {
            get { return null; }
        }

        public List<string> LegendText
        {
            get
            {
                List<string> legendText = new List<string>();
                var ti = Thread.CurrentThread.CurrentCulture.TextInfo;

                // Keys are lowercased, then title-cased with the current thread culture, so "ABC
                // DEF" becomes "Abc Def".
                foreach (KeyValuePair<string, double> kvp in _tradeTypeTotals)
                {
                    string text = ti.ToTitleCase(kvp.Key.ToLower());
                    legendText.Add(text);
                }

                return legendText;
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

            // Adds per-day averages that are already rounded, so 3.4 and 3.4 give 6, not the 7 you
            // would get by rounding 6.8.
            return Math.Round(totalValue);
        }

        public List<double> NumericValues
        {
            get
            {
                List<double> numericValues = new List<double>();

                // The divisor counts distinct begin dates across the whole data source, including
                // statistics IncludeStat rejects. Example: 12 trades over 4 dates gives 3, and 10
                // over 4 gives 2.5, which Math.Round takes half-to-even to 2. Totals have entries
                // only when the data has statistics, so the divisor is then at least one.
                double totalDays = TotalDays();
                foreach (KeyValuePair<string, double> kvp in _tradeTypeTotals)
                {
                    numericValues.Add(Math.Round(kvp.Value / totalDays));
                }

                return numericValues;
            }
        }

        public abstract List<string> ToolTips { get; }
        public abstract string ToolTip { get; }
        public abstract List<string> PieSliceLabel { get; }

        /// <summary>
        /// A null data source leaves an empty dictionary, so the legend and value lists come back
        /// empty.
        /// </summary>
        private void SetupTotals()
        {
            _tradeTypeTotals = new Dictionary<string, double>();

            if (_dataSource != null)
            {
                foreach (var stat in _dataSource)
                {
                    if (IncludeStat(stat))
                    {
                        if (_tradeTypeTotals.ContainsKey(stat.SubCategory))
                        {
                            _tradeTypeTotals[stat.SubCategory] += stat.StatsValue;
                        }
                        else
                        {
                            _tradeTypeTotals.Add(stat.SubCategory, stat.StatsValue);
                        }
                    }
                }
            }
        }

        public abstract bool IncludeStat(Statistic stat);

        public List<Statistic> DataSource
        {
            get { return _dataSource; }
            set
            {
                _dataSource = value;
                // Sorts the caller's list in place before totals are built, so subcategories are
                // added in sort order. Clearing the day cache makes the next read recount days for
                // the new data.
                _dataSource.Sort(new Statistic.SortOrderComparer());
                SetupTotals();
                _distinctDays = null;
            }
        }

        public abstract string ChartTitle { get; }
        public abstract string SubTitle { get; }

        protected List<DateTime> DistinctDays
        {
            get
            {
                // Computed once per data source and sorted ascending; DataSource must be set
                // first.
                if (_distinctDays == null)
                {
                    _distinctDays = new List<DateTime>();
                    foreach (Statistic stat in _dataSource)
                    {
                        if (!_distinctDays.Contains(stat.BeginDate))
                        {
                            _distinctDays.Add(stat.BeginDate);
                        }
                    }
                    _distinctDays.Sort();
                }

                return _distinctDays;
            }
        }

        public int TotalDays()
        {
            return DistinctDays.Count;
        }
    }
}
