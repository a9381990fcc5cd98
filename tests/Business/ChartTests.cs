using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Emma.Config;
using NorroRen.Business.Charts;
using NorroRen.Business.DataAccess.DAO;
using NorroRen.Business.Statistics;
using NorroRen.BusinessModel.Model;
using Xunit;
using static NorroRen.Tests.DataAccess.Kit;

namespace NorroRen.Tests.Business
{
    // Trade-statistics charts: pie-chart sources, line graphs (DataFilter), trade summaries and
    // most-active lists, over statistics rows as the statistics DAO reads them.
    [EnUs]
    public class ChartTests
    {
        /// <summary>
        /// Builds one single-day statistic. Unless desc is given, the description carries the
        /// subcategory as DESC and the given SORT ORDER.
        /// </summary>
        private static Statistic S(string category, string subCategory, string function, string item, double value, int sort = 0, string day = "2024-06-03", string desc = null)
        {
            return new Statistic
            {
                BeginDate = D.T(day), EndDate = D.T(day), Category = category, SubCategory = subCategory, StatsFunction = function, StatsItem = item, StatsValue = value,
                SubCategoryDescription = desc ?? $"<COLUMNS><COLUMN NAME=\"DESC\">{subCategory}</COLUMN><COLUMN NAME=\"SORT ORDER\">{sort}</COLUMN></COLUMNS>"
            };
        }

        /// <summary>
        /// Builds a row of the daily statistics procedure for RTRS / TRADE TYPE, in the column
        /// order of the table below.
        /// </summary>
        private static object[] Row(string day, string subCategory, string function, string item, decimal value, int sort)
        {
            return R(D.T(day), D.T(day), "RTRS", "TRADE TYPE", D.T(day), function, item, "proc", value, subCategory,
                $"<COLUMNS><COLUMN NAME=\"DESC\">{subCategory}</COLUMN><COLUMN NAME=\"SORT ORDER\">{sort}</COLUMN></COLUMNS>");
        }

        [Fact]
        public void AverageTradeCharts_AverageEachTradeTypePerDay_LeavingOutAllTrades()
        {
            Fresh().Answer("pkg_emma_stats.sp_get_torroto_daily_statistics", Database.Table(
                "begin_datetime, end_datetime, subsystem, category, execution_datetime, stats_function, stats_item, stats_procedure, stats_value, sub_category, sub_category_description",
                Row("2024-06-04", "INTER-DEALER TRADE", "COUNT", "TRADE", 2000, 3), Row("2024-06-04", "CUSTOMER BOUGHT", "COUNT", "TRADE", 3000, 1),
                Row("2024-06-03", "CUSTOMER BOUGHT", "COUNT", "TRADE", 3000, 1), Row("2024-06-03", "INTER-DEALER TRADE", "COUNT", "TRADE", 2000, 3),
                Row("2024-06-03", "ALL TRADES", "COUNT", "TRADE", 5000, 0), Row("2024-06-03", "CUSTOMER BOUGHT", "SUM", "PAR", 6000000, 1), Row("2024-06-04", "CUSTOMER BOUGHT", "SUM", "PAR", 4000000, 1)));
            var stats = new TradeStatisticsDAO().GetDailyStatisticsByCategory("RTRS", "TRADE TYPE", D.T("2024-06-03"), D.T("2024-06-04"));
            var trades = new AverageNumberOfTradesPieChart();
            var par = new AverageParAmountPieChart { DataSource = stats };

            var slices = DataFilter.FilterStats(stats, trades);

            // Each type is averaged over the two days: Customer Bought (3000 + 3000) / 2 = 3000
            // and Inter-Dealer (2000 + 2000) / 2 = 2000. The ALL TRADES row gets no slice.
            Assert.Equal(new Dictionary<string, double> { { "Customer Bought", 3000 }, { "Inter-Dealer Trade", 2000 } }, slices);
            Assert.Equal(new[] { "Customer Bought", "Inter-Dealer Trade" }, trades.LegendText);
            Assert.Equal(new[] { "3,000", "2,000" }, trades.PieSliceLabel);
            Assert.Equal("Number of Trades: 5,000", trades.ChartTitle);
            // Par is averaged the same way: (6,000,000 + 4,000,000) / 2 = 5,000,000, shown as
            // "$5\nMillion".
            Assert.Equal(new[] { "$5\nMillion" }, par.PieSliceLabel);
            Assert.Equal("Par Amount: $5 Million", par.ChartTitle);
            Assert.Equal(new[] { "#LEGENDTEXT:\n$5 Million  (#PERCENT)" }, par.ToolTips);
        }

        [Fact]
        public void TradeSizeCharts_MergeTheDaysOfTheirFunction_InSortOrder()
        {
            var stats = new List<Statistic>
            {
                S("PAR TRADED BY TRADE SIZE", "SMALL", "COUNT", "PAR", 30, 2, desc: "<COLUMNS><COLUMN NAME=\"DESC\">$1-25K</COLUMN><COLUMN NAME=\"SORT ORDER\">2</COLUMN></COLUMNS>"),
                S("PAR TRADED BY TRADE SIZE", "SMALL", "COUNT", "PAR", 30, 2, "2024-06-04", "<COLUMNS><COLUMN NAME=\"DESC\">$1-25K</COLUMN><COLUMN NAME=\"SORT ORDER\">2</COLUMN></COLUMNS>"),
                S("PAR TRADED BY TRADE SIZE", "LARGE", "COUNT", "PAR", 40, 1, desc: "<COLUMNS><COLUMN NAME=\"DESC\">$1M+</COLUMN><COLUMN NAME=\"SORT ORDER\">1</COLUMN></COLUMNS>"),
                S("PAR TRADED BY TRADE SIZE", "LARGE", "SUM", "PAR", 3600000, 1, desc: "<COLUMNS><COLUMN NAME=\"DESC\">$1M+</COLUMN><COLUMN NAME=\"SORT ORDER\">1</COLUMN></COLUMNS>")
            };

            var count = new DistributionByNumberOfTradesPieChart { DataSource = stats };
            var par = new DistributionByParAmountTradedPieChart { DataSource = stats };

            Assert.Equal(new[] { "$1M+", "$1-25K" }, count.LegendText);
            // SMALL appears on two days and merges to 30 + 30 = 60. Count slices are percentages
            // of the total, 40 / 100 and 60 / 100. LARGE leads because its sort order is 1.
            Assert.Equal(new[] { 40.0, 60.0 }, count.NumericValues);
            Assert.Equal(new[] { "40%", "60%" }, count.PieSliceLabel);
            Assert.Equal(new[] { "$1M+ 40%", "$1-25K 60%" }, count.DisplayValues);
            Assert.Equal(new[] { 3600000.0 }, par.NumericValues);
            // Only the SUM row feeds the par chart, and 3,600,000 is shown rounded as "$4
            // Million".
            Assert.Equal(new[] { "#LEGENDTEXT:\n$4 Million  (#PERCENT)" }, par.ToolTips);
        }

        [Theory]
        [InlineData("coupon", "Variable Rate,Fixed Rate", "200,600", "25%,75%")]
        [InlineData("maturity", "Variable Rate,Fixed Rate,Zero Coupon", "200,600,900", "12%,35%,53%")]
        [InlineData("repayment", "Zero Coupon,Fixed Rate,Variable Rate", "900,600,200", "53%,35%,12%")]
        public void DistributionCharts_MergeDays_AndOrderBySortOrderOrValue(string chart, string legend, string values, string labels)
        {
            IPieChartSource source = chart == "coupon" ? new CouponTypePieChart() : chart == "maturity" ? (IPieChartSource)new RemainingMaturityPieChart() : new SourceOfRepaymentPieChart();

            source.DataSource = new List<Statistic>
            {
                S("COUPON TYPE", "FIXED RATE", "SUM", "PAR", 300, 2), S("COUPON TYPE", "VARIABLE RATE", "SUM", "PAR", 200, 1),
                S("COUPON TYPE", "FIXED RATE", "SUM", "PAR", 300, 2, "2024-06-04"), S("COUPON TYPE", "ZERO COUPON", "COUNT", "TRADE", 900, 3)
            };

            Assert.Equal(legend, string.Join(",", source.LegendText));
            Assert.Equal(values, string.Join(",", source.NumericValues));
            Assert.Equal(labels, string.Join(",", source.PieSliceLabel));
        }

        [Fact]
        public void SectorChart_KeepsTheTopSeven_FoldsTheRestIntoOther_AndKeepsItsColours()
        {
            var chart = new MostActiveSectorsPieChart();
            var sectors = new[] { "EDUCATION", "HEALTH", "UTILITY", "HOUSING", "TRANSPORTATION", "WATER", "PORTS", "AUTHORITY", "IMPROVEMENT", "" };
            var values = new[] { 90, 80, 70, 60, 50, 40, 35, 20, 10, 5 };

            // The input is reversed so the ranking has to come from the values and not from row
            // order.
            chart.DataSource = sectors.Select((s, i) => S("PAR TRADED BY SECTOR", s, "SUM", "PAR", values[i])).Reverse().ToList();

            Assert.Equal(new[] { "Education", "Health", "Utility", "Housing", "Transportation", "Water", "Ports", "Other" }, chart.LegendText);
            // The three smallest values 20 + 10 + 5 = 35 fold into Other, including the sector
            // with an empty name.
            Assert.Equal(new[] { 90.0, 80, 70, 60, 50, 40, 35, 35 }, chart.NumericValues);
            var colours = chart.Colors;
            Assert.Equal(new[] { Color.FromArgb(111, 170, 0), Color.FromArgb(223, 115, 239), Color.FromArgb(215, 204, 241), Color.FromArgb(224, 197, 63) },
                new[] { colours[0], colours[5], colours[6], colours[7] });
            // A second read of Colors must return the same colours.
            Assert.Equal(colours, chart.Colors);
        }

        [Fact]
        public void LineGraphs_GiveEachSeriesByDay_ParInMillions()
        {
            var stats = new List<Statistic>
            {
                S("TRADE TYPE", "ALL TRADES", "SUM", "PAR", 2500000, day: "2024-06-04"), S("TRADE TYPE", "ALL TRADES", "SUM", "PAR", 1000000),
                S("TRADE TYPE", "ALL TRADES", "COUNT", "TRADE", 70), S("TRADE TYPE", "CUSTOMER BOUGHT", "SUM", "PAR", 500000),
                S("TRADE TYPE", "CUSTOMER SOLD", "COUNT", "TRADE", 30), S("TRADE TYPE", "INTER-DEALER TRADE", "COUNT", "TRADE", 40)
            };

            var all = DataFilter.AllTradesLineGraph(stats);
            var par = DataFilter.ParAmtByTradeLineGraph(stats);
            var trades = DataFilter.TradeTypeLineGraph(stats);

            // Par is given in millions (1,000,000 is 1 and 2,500,000 is 2.5). Points are keyed by
            // the en-US short date and come in date order, although the input lists the later day
            // first.
            Assert.Equal(new[] { "6/3/2024=1", "6/4/2024=2.5" }, all["ParAmount"].Select(p => p.Key + "=" + p.Value));
            Assert.Equal(new[] { "6/3/2024=70" }, all["NumberOfTrades"].Select(p => p.Key + "=" + p.Value));
            Assert.Equal(new[] { 0.5 }, par["CustomerBought"].Values);
            Assert.Empty(par["CustomerSold"]);
            // CustomerBought has par rows but no trade-count rows, so its trade series is empty
            // and SingleOrDefault yields 0; CustomerSold and InterDealer keep their counts of 30
            // and 40.
            Assert.Equal(new[] { 0, 30.0, 40 }, new[] { "CustomerBought", "CustomerSold", "InterDealer" }.Select(k => trades[k].Values.SingleOrDefault()));
        }

        [Fact]
        public void TradeSummaries_AddTradesAndParByType_AndCombine()
        {
            var stats = new List<Statistic>
            {
                S("TRADE TYPE", "CUSTOMER SOLD", "COUNT", "TRADE", 4, 2), S("TRADE TYPE", "CUSTOMER SOLD", "SUM", "PAR", 1e6, 2),
                S("TRADE TYPE", "CUSTOMER BOUGHT", "COUNT", "TRADE", 10, 1), S("TRADE TYPE", "CUSTOMER BOUGHT", "SUM", "PAR", 5e6, 1),
                S("TRADE TYPE", "CUSTOMER BOUGHT", "COUNT", "CUSIP", 99, 1), S("COUPON TYPE", "CUSTOMER BOUGHT", "COUNT", "TRADE", 77, 1)
            };

            var summaries = TradeSummaryBuilder.Build(stats);

            // Only TRADE TYPE rows with COUNT/TRADE and SUM/PAR count, so the CUSIP count of 99
            // and the COUPON TYPE count of 77 are left out.
            Assert.Equal(new[] { "CUSTOMER BOUGHT/10/5000000", "CUSTOMER SOLD/4/1000000" }, summaries.Select(s => s.Type + "/" + s.NumberOfTrades + "/" + s.ParAmount));
            var combined = TradeSummaryBuilder.Combine(summaries.Concat(new[] { new TradeSummary { Type = "CUSTOMER BOUGHT", NumberOfTrades = 1, ParAmount = 1e6 } }).ToList());
            // Combine adds rows of the same type: 10 + 1 trades and 5e6 + 1e6 par.
            Assert.Equal(new[] { "CUSTOMER BOUGHT/11/6000000", "CUSTOMER SOLD/4/1000000" }, combined.Select(s => s.Type + "/" + s.NumberOfTrades + "/" + s.ParAmount));
        }

        [Fact]
        public void MostActive_RanksTheCategorysSecuritiesByValue()
        {
            // {0} is the CUSIP and {1} holds any extra columns.
            const string Items = "<COLUMNS><COLUMN NAME=\"CUSIP\">{0}</COLUMN><COLUMN NAME=\"INTEREST RATE (%)\">5.000</COLUMN><COLUMN NAME=\"MATURITY DATE\">06/01/2040</COLUMN>" +
                "<COLUMN NAME=\"YIELD AVERAGE\">4.1</COLUMN><COLUMN NAME=\"PRICE AVERAGE\">101.5</COLUMN><COLUMN NAME=\"SECURITY DESCRIPTION\">Ames &lt;GO&gt;</COLUMN>{1}</COLUMNS>";
            var stats = new List<Statistic>
            {
                S("TOP 10 CUSIPS BY TRADE COUNT", "1", "COUNT", "TRADE", 5, desc: string.Format(Items, "123456AB7", "")),
                S("TOP 10 CUSIPS BY TRADE COUNT", "2", "SUM", "PAR", 9, desc: string.Format(Items, "123456AC5", "<COLUMN NAME=\"# OF TRADES\">3</COLUMN>")),
                S("TRADE TYPE", "ALL TRADES", "COUNT", "TRADE", 70)
            };

            var trades = MostActiveTradeBuilder.Build(stats, "TOP 10 CUSIPS BY TRADE COUNT");

            // Ranks go by value, largest first, so the second row (9) ranks first. Its trade count
            // comes from the "# OF TRADES" column, while the COUNT row without that column reports
            // its own value of 5. The TRADE TYPE row is left out.
            Assert.Equal(new[] { "1/123456AC5/3/9", "2/123456AB7/5/5" }, trades.Select(t => t.Rank + "/" + t.CUSIP + "/" + t.NumberOfTrades + "/" + t.Value));
            // Column values are read as strings, and the escaped description is unescaped.
            Assert.Equal(new[] { "5.000", "06/01/2040", "4.1", "101.5", "Ames <GO>" }, new[] { trades[0].InterestRate, trades[0].MaturityDate, trades[0].YieldAverage, trades[0].PriceAverage, trades[0].SecurityDescription });
        }
    }
}
