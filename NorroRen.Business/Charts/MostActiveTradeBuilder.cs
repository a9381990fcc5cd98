/*
 * Turns statistics of one category into ranked MostActiveTrade rows. Each statistic's description
 * items are read by name into the row's fields. The list is then sorted by MostActiveTrade's own
 * comparison, and ranks 1 to n are given in that order.
 */
using System.Collections.Generic;
using NorroRen.BusinessModel.Model;

namespace NorroRen.Business.Charts
{
    public class MostActiveTradeBuilder
    {
        public static List<MostActiveTrade> Build(List<Statistic> statistics, string categoryName)
        {
            var mostActiveTradeList = new List<MostActiveTrade>();
            var foundStats = statistics.FindAll(stat => stat.Category == categoryName);

            foreach (var stat in foundStats)
            {
                var mostActiveTrade = new MostActiveTrade();
                var items = stat.GetSubCategoryDescriptionItems();

                mostActiveTrade.BeginDate = stat.BeginDate;
                mostActiveTrade.EndDate = stat.EndDate;
                // Each of these named items must be present, because GetItemByName returns null
                // when none matches and .Value is read directly.
                mostActiveTrade.InterestRate = GetItemByName("INTEREST RATE (%)", items).Value;
                mostActiveTrade.CUSIP = GetItemByName("CUSIP", items).Value;
                mostActiveTrade.MaturityDate = GetItemByName("MATURITY DATE", items).Value;
                    
                // The trade-count item is optional. When it is missing, the statistic's own value
                // is used; otherwise its text is parsed by double.Parse under the current culture,
                // which throws on text it cannot read.
                if ( GetItemByName("# OF TRADES", items) == null )
                        mostActiveTrade.NumberOfTrades = stat.StatsValue;
                else
                        mostActiveTrade.NumberOfTrades = double.Parse(GetItemByName("# OF TRADES", items).Value);

                mostActiveTrade.YieldAverage = GetItemByName("YIELD AVERAGE", items).Value;
                mostActiveTrade.PriceAverage = GetItemByName("PRICE AVERAGE", items).Value;
                mostActiveTrade.SecurityDescription = GetItemByName("SECURITY DESCRIPTION", items).Value;
                mostActiveTrade.Value = stat.StatsValue;

                mostActiveTradeList.Add(mostActiveTrade);
            }

            mostActiveTradeList.Sort();
            // Ranks follow sorted order and start at 1; equal rows still get distinct ranks.
            AssignRank(mostActiveTradeList);
            return mostActiveTradeList;
        }

        private static void AssignRank(List<MostActiveTrade> activeTradeList)
        {
            int i = 1;
            foreach (var activeTrade in activeTradeList)
            {
                activeTrade.Rank = i++;
            }
        }

        private static Statistic.SubCategoryDescriptionItem GetItemByName(string name, List<Statistic.SubCategoryDescriptionItem> items)
        {
            return items.Find(items2 => items2.Name == name);
        }
    }
}
