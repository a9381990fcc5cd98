/*
 * Builds one TradeSummary per subcategory of "TRADE TYPE" statistics, totalling trade counts and
 * par amounts. Combine can then fold summaries of the same type together.
 */
using System;
using System.Collections.Generic;
using NorroRen.BusinessModel.Model;

namespace NorroRen.Business.Charts
{
    public class TradeSummaryBuilder
    {
        public static List<TradeSummary> Build(List<Statistic> statistics)
        {
            var tradeSummaryList = new List<TradeSummary>();
            var foundStats = statistics.FindAll(stat => stat.Category == "TRADE TYPE");

            foreach (Statistic statistic in foundStats)
            {
                TradeSummary tradeSummary = tradeSummaryList.Find(ts => ts.Type == statistic.SubCategory);
                if (tradeSummary == null)
                {
                    tradeSummary = new TradeSummary();
                    tradeSummary.Type = statistic.SubCategory;
                    tradeSummaryList.Add(tradeSummary);
                }

                // TRADE values add to the trade count and PAR values to the par amount. Other
                // items add nothing but still create the summary.
                switch (statistic.StatsItem)
                {
                    case "TRADE":
                        tradeSummary.NumberOfTrades += statistic.StatsValue;
                        break;
                    case "PAR":
                        tradeSummary.ParAmount += statistic.StatsValue;
                        break;
                }
                // This is overwritten on each statistic, so the group's last statistic sets the
                // sort order.
                tradeSummary.SortOrder = statistic.SortOrder;
            }

            // Sorted by TradeSummary's own comparison.
            tradeSummaryList.Sort();
            return tradeSummaryList;
        }

        public static List<TradeSummary> Combine(List<TradeSummary> tradeSummaryList)
        {
            var newList = new List<TradeSummary>();

            foreach (var summary in tradeSummaryList)
            {
                // Keeps the first summary of each type and adds later ones into it, changing that
                // object while its SortOrder stays. Example: counts of 4 and 6 for one type give
                // 10.
                var foundTradeSummary = newList.Find(MatchByType(summary));
                if (foundTradeSummary == null)
                {
                    newList.Add(summary);
                }
                else
                {
                    foundTradeSummary.NumberOfTrades += summary.NumberOfTrades;
                    foundTradeSummary.ParAmount += summary.ParAmount;
                }
            }

            return newList;
        }

        private static System.Predicate<TradeSummary> MatchByType(TradeSummary summary)
        {
            return tradeSummaryToFind => tradeSummaryToFind.Type == summary.Type;
        }
    }
}
