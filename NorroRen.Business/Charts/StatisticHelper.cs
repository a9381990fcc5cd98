/*
 * Collapses statistics that share category, subcategory, function and item into one entry whose
 * value is the group's sum.
 */
using System;
using System.Collections.Generic;
using NorroRen.BusinessModel.Model;

namespace NorroRen.Business.Charts
{
    public class StatisticHelper
    {
        public static List<Statistic> Merge(List<Statistic> statistics)
        {
            var mergedStats = new List<Statistic>();

            foreach (Statistic stat in statistics)
            {
                // Keeps the first statistic of each group and adds later values into that same
                // object, so the caller's statistics change. Groups keep the order in which they
                // first appear. Example: values 2, 3 and 5 under one key leave one statistic worth
                // 10.
                Statistic existingStat = mergedStats.Find(Match(stat));

                if (existingStat != null)
                {
                    existingStat.StatsValue += stat.StatsValue;
                }
                else
                {
                    mergedStats.Add(stat);
                }
            }

            return mergedStats;
        }

        private static System.Predicate<Statistic> Match(Statistic statistic)
        {
            // String == compares ordinally and case-sensitively, and two null fields count as
            // equal.
            return statisticToFind => statisticToFind.Category == statistic.Category &&
                                      statisticToFind.SubCategory == statistic.SubCategory &&
                                      statisticToFind.StatsFunction == statistic.StatsFunction &&
                                      statisticToFind.StatsItem == statistic.StatsItem;
        }
    }
}
