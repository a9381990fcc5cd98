/*
 * Pie chart that merges statistics sharing category, subcategory, function and item, then orders
 * the slices with Statistic.StatsValueComparer. It supplies no colour list.
 */
using System.Collections.Generic;
using System.Drawing;
using NorroRen.BusinessModel.Model;

namespace NorroRen.Business.Charts
{
    public class SourceOfRepaymentPieChart : PieChartBase
    {
        public override List<Color> Colors
        {
            get { return null; }
        }

        protected override IComparer<Statistic> StatsComparer
        {
            get { return new Statistic.StatsValueComparer(); }
        }

        protected override void FilterStats()
        {
            dataSource = StatisticHelper.Merge(dataSource);
        }
    }
}
