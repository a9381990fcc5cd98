/*
 * Pie chart that keeps SUM of PAR statistics and merges those sharing category, subcategory,
 * function and item. The base class then orders the slices with Statistic.SortOrderComparer. It
 * supplies no colour list.
 */
using System.Collections.Generic;
using System.Drawing;
using NorroRen.BusinessModel.Model;

namespace NorroRen.Business.Charts
{
    public class CouponTypePieChart : PieChartBase
    {
        public override List<Color> Colors
        {
            get { return null; }
        }

        protected override IComparer<Statistic> StatsComparer
        {
            get { return new Statistic.SortOrderComparer(); }
        }

        protected override void FilterStats()
        {
            dataSource = dataSource.FindAll(s => s.StatsFunction == "SUM" &&
                                                 s.StatsItem == "PAR");

            dataSource = StatisticHelper.Merge(dataSource);
        }
    }
}
