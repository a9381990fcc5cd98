/*
 * Declares what a pie chart needs: per-slice values, legend text, colors, labels and tooltips,
 * chart titles and a total, with a settable list of Statistic items as the data source.
 */
using System.Collections.Generic;
using System.Drawing;
using NorroRen.BusinessModel.Model;

namespace NorroRen.Business.Charts
{
    public interface IPieChartSource
    {
        List<double> NumericValues { get; }

        List<string> LegendText { get; }

        List<Color> Colors { get; }

        List<string> PieSliceLabel { get; }

        List<Statistic> DataSource { get; set; }

        string ChartTitle { get; }

        string SubTitle { get; }

        string ToolTip { get; }

        List<string> ToolTips { get; }

        double TotalValue();
    }
}
