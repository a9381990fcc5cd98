/*
 * Pie chart of par traded by sector, with a fixed colour per sector. Setting DataSource merges the
 * statistics. When the first one is in category "PAR TRADED BY SECTOR", it sorts them with
 * StatsValueComparer, drops blank-subcategory entries, keeps the first seven and folds the rest,
 * plus the blank entry's value, into one OTHER statistic. The base class then sorts the list
 * again. Colors walks the final list and maps each DESC description to the palette, handing out
 * spare slots to unknown sectors.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using NorroRen.BusinessModel.Model;

namespace NorroRen.Business.Charts
{
    public class MostActiveSectorsPieChart : PieChartBase
    {
        private class SectorColor
        {
            public string Name { get; set; }
            public Color Color { get; set; }
        }

        /// <summary>
        /// Names are matched against an upper-cased lookup, so they are stored in upper case. The
        /// seven numbered Unassigned entries serve, in order, sectors missing from the named list.
        /// </summary>
        private static readonly SectorColor[] _sectorColors = new[]
        {
            new SectorColor {Name = "EDUCATION", Color = Color.FromArgb(111, 170, 000)},
            new SectorColor {Name = "VARIOUS PURPOSE", Color = Color.FromArgb(189, 229, 044)},
            new SectorColor {Name = "HEALTH", Color = Color.FromArgb(224, 237, 171)},
            new SectorColor {Name = "TRANSPORTATION", Color = Color.FromArgb(139, 197, 248)},
            new SectorColor {Name = "UTILITY", Color = Color.FromArgb(026, 126, 226)},
            new SectorColor {Name = "HOUSING", Color = Color.FromArgb(225, 158, 000)},
            new SectorColor {Name = "TAX-REVENUE", Color = Color.FromArgb(255, 222, 032)},
            new SectorColor {Name = "AUTHORITY", Color = Color.FromArgb(255, 241, 159)},
            new SectorColor {Name = "IMPROVEMENT", Color = Color.FromArgb(161, 70, 139)},
            new SectorColor {Name = "OTHER", Color = Color.FromArgb(224, 197, 063)},
            new SectorColor {Name = "Unassigned1", Color = Color.FromArgb(223, 115, 239)},
            new SectorColor {Name = "Unassigned2", Color = Color.FromArgb(215, 204, 241)},
            new SectorColor {Name = "Unassigned3", Color = Color.FromArgb(232, 031, 136)},
            new SectorColor {Name = "Unassigned4", Color = Color.FromArgb(226, 155, 145)},
            new SectorColor {Name = "Unassigned5", Color = Color.FromArgb(229, 068, 037)},
            new SectorColor {Name = "Unassigned6", Color = Color.FromArgb(157, 090, 047)},
            new SectorColor {Name = "Unassigned7", Color = Color.FromArgb(131, 152, 184)}
        };

        private const string UNASSIGNED_NAME = "Unassigned";
        /// <summary>
        /// Each lookup of an unknown sector takes the next Unassigned slot, even when the same name
        /// repeats. Each read of Colors starts again from the first slot.
        /// </summary>
        private int _unassignedSectorIdx = 1;


        public MostActiveSectorsPieChart()
        {
        }

        public Color GetColorForSector(string sector)
        {
            // Upper-casing uses the current culture. An unknown sector takes slot Unassigned1, the
            // next takes Unassigned2, and so on. The eighth unknown lookup finds no slot and falls
            // through to the fixed fallback colour below, as does every later one until Colors
            // resets the index.
            sector = sector.ToUpper();
            SectorColor sectorColor = _sectorColors.FirstOrDefault(c => c.Name == sector);
            if (sectorColor == null)
            {
                sectorColor = _sectorColors.FirstOrDefault(c => c.Name == UNASSIGNED_NAME + _unassignedSectorIdx);
                _unassignedSectorIdx++;
            }
            if (sectorColor != null)
            {
                return sectorColor.Color;
            }
            return Color.FromArgb(180, 180, 180);
        }

        public override List<Color> Colors
        {
            get
            {
                var colors = new List<Color>();
                // Resetting here gives the same spare colours to the same positions on each read.
                // Colours follow DataSource order, so colour i matches legend entry i and value i.
                _unassignedSectorIdx = 1;
                foreach (Statistic stat in DataSource)
                {
                    List<Statistic.SubCategoryDescriptionItem> subCatDescItems = stat.GetSubCategoryDescriptionItems();
                    string desc = Statistic.FindByName(subCatDescItems, "DESC").Value;
                    colors.Add(GetColorForSector(desc));
                }
                return colors;
            }
        }

        protected override IComparer<Statistic> StatsComparer
        {
            get { return new Statistic.StatsValueComparer(); }
        }

        protected override void FilterStats()
        {
            dataSource = StatisticHelper.Merge(dataSource);

            // Only the first statistic's category is checked. Other lists are merged and passed on
            // without the top-seven folding.
            if (dataSource.Count > 0 &&
                dataSource[0].Category == "PAR TRADED BY SECTOR")
            {
                // Sorting before the cut decides which seven stay; the base class sorts again
                // after FilterStats returns.
                dataSource.Sort(StatsComparer);

                // Find takes the value of the first blank-subcategory statistic, and RemoveAll
                // drops every blank one.
                Statistic notAvailStat = dataSource.Find(MatchNotAvailableSubCat());
                dataSource.RemoveAll(MatchNotAvailableSubCat());
                //add up all the stats after 7, and add the value of "not available" and create an "other" stat
                var otherDataSource = new List<Statistic>();
                if (dataSource.Count > 7)
                {
                    for (int i = 7; i < dataSource.Count; i++)
                    {
                        otherDataSource.Add(dataSource[i]);
                    }
                    dataSource.RemoveRange(7, dataSource.Count - 7);
                }

                // Example: ten sectors plus a blank entry worth 5, where sectors eight to ten
                // total 30, leave seven sectors and an OTHER of 35. OTHER is added whenever the
                // category matches, with a value of 0 when there are seven or fewer sectors and no
                // blank entry.
                var otherStatsValue = notAvailStat == null ? 0 : notAvailStat.StatsValue;
                otherStatsValue += GetTotalStatsValue(otherDataSource);

                dataSource.Add(CreateOtherStat(otherStatsValue));
            }
        }

        private static Statistic CreateOtherStat(double statsValue)
        {
            // Its DESC column reads OTHER, so LegendText shows "Other" and Colors picks the OTHER
            // palette entry. Its category, function and item match the sector statistics.
            return new Statistic
                   {
                       BeginDate = System.DateTime.Now,
                       EndDate = System.DateTime.Now,
                       SubCategoryDescription = "<COLUMNS><COLUMN NAME=\"DESC\">OTHER</COLUMN></COLUMNS>",
                       SubCategory = "OTHER",
                       Category = "PAR TRADED BY SECTOR",
                       SubSystem = "RTRS",
                       StatsFunction = "SUM",
                       StatsItem = "PAR",
                       StatsValue = statsValue,
                       StatsProcedure = "DERIVED_FROM_CODE",
                       ExecutionDate = System.DateTime.Now
                   };
        }

        private static double GetTotalStatsValue(List<Statistic> stats)
        {
            var totalValue = 0D;

            foreach (var stat in stats)
            {
                totalValue += stat.StatsValue;
            }

            return totalValue;
        }

        private System.Predicate<Statistic> MatchNotAvailableSubCat()
        {
            // Null and empty subcategories both count as not available.
            return statToMatch =>
                   {
                       return string.IsNullOrEmpty(statToMatch.SubCategory);
                   };
        }
    }
}
