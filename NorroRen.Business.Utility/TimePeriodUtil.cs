/*
 * Turns a TimePeriod value into a DateRange of calendar dates relative to the local clock.
 * GetRangeForTimePeriod dispatches each enum member to a helper or builds the range inline, and
 * most ranges end at midnight after the last day they cover. Two day gaps used for the new-issue
 * range are read lazily from configuration and cached in static fields. The month and year helpers
 * take the reference time as a parameter, while the private day and week helpers read DateTime.Now
 * themselves.
 */
using System;
using Emma.Config;

namespace NorroRen.Business.Utility
{
    public class TimePeriodUtil
    {
        /// <summary>
        /// Each flag records that its gap has been looked up, so configuration is read at most once
        /// per process. The flag is set before the lookup, so a missing, unparsable or failing read
        /// is not retried and the default stays.
        /// </summary>
        private static bool _isNewIssueGapFromSettleDateSet;
        private static bool _isNewIssueGapUntilSettleDateSet;

        /// <summary>
        /// These defaults apply until the configured values parse as integers. The first is days
        /// before today, the second days after today.
        /// </summary>
        private static int _newIssueGapFromSettleDate = 25;

        private static int _newIssueGapUntilSettleDate = 90;

        public static int NewIssueGapFromSettleDate
        {
            get
            {
                if (!_isNewIssueGapFromSettleDateSet)
                {
                    _isNewIssueGapFromSettleDateSet = true;
                    var value = Configuration.Instance.Properties["NewIssueGapFromSettleDate", false];
                    int t;
                    // TryParse returns false for null, empty or non-numeric text, which leaves the
                    // default in place. A negative number is accepted as it is.
                    if (int.TryParse(value, out t))
                    {
                        _newIssueGapFromSettleDate = t;
                    }
                }
                return _newIssueGapFromSettleDate;
            }
        }

        public static int NewIssueGapUntilSettleDate
        {
            get
            {
                if (!_isNewIssueGapUntilSettleDateSet)
                {
                    _isNewIssueGapUntilSettleDateSet = true;
                    var value = Configuration.Instance.Properties["NewIssueGapUntilSettleDate", false];
                    int t;
                    if (int.TryParse(value, out t))
                    {
                        _newIssueGapUntilSettleDate = t;
                    }
                }
                return _newIssueGapUntilSettleDate;
            }
        }

        /// <summary>
        /// Most cases read DateTime.Now at call time, so two calls on either side of midnight can
        /// return different ranges.
        /// </summary>
        public static DateRange GetRangeForTimePeriod(TimePeriod timePeriod)
        {
            switch (timePeriod)
            {
                case TimePeriod.Today:
                    {
                        return GetDateRangeForToday(false);
                    }
                case TimePeriod.Yesterday:
                    {
                        return GetDateRangeForYesterday(false);
                    }
                case TimePeriod.ThisWeek:
                    {
                        return GetDateRangeForThisWeek(false);
                    }
                case TimePeriod.LastWeek:
                    {
                        return GetDateRangeForLastWeek(false);
                    }
                case TimePeriod.LastMonthUntillTomorrow:
                    {
                        return GetDateRangeLastMonthUntilTomorrow(DateTime.Now);
                    }
                // With the default gaps, on 15 March in a non-leap year the range runs from 18
                // February to 13 June. Unlike most cases, the end is not pushed to the next
                // midnight.
                case TimePeriod.NewIssueSettleDate:
                    {
                        return new DateRange
                        {
                            BeginDate = DateTime.Now.Date.AddDays(-NewIssueGapFromSettleDate),
                            EndDate = DateTime.Now.Date.AddDays(NewIssueGapUntilSettleDate)
                        };
                    }
                case TimePeriod.ThisMonth:
                    {
                        return GetThisMonthDateRange(DateTime.Now);
                    }
                case TimePeriod.LastMonth:
                    {
                        return GetLastMonthDateRange(DateTime.Now);
                    }
                case TimePeriod.All:
                    {
                        return GetAllDateRange();
                    }
                case TimePeriod.LastYear:
                    {
                        return GetLastYearDateRange(DateTime.Now);
                    }
                // The new-issue dashboard covers the past week, so its period starts where
                // PAST_ONE_WEEK does.
                case TimePeriod.PAST_ONE_WEEK:
                case TimePeriod.StartOfDashboardPeriod:
                    {
                        return GetPastOneWeekDateRange(DateTime.Now);
                    }
                // Every declared member is handled above, so this branch is reached only by a
                // value cast from an undeclared integer.
                default:
                    {
                        throw new Exception("Invalid Time Period");
                    }
            }
        }

        /// <summary>
        /// Weeks start on Sunday because DayOfWeek.Sunday is 0. On Wednesday the 15th, dayOfWeek is
        /// 3, so the range runs from Sunday the 5th to Sunday the 12th.
        /// </summary>
        private static DateRange GetDateRangeForLastWeek(bool areAllRecordsIncludedSinceTheDate)
        {
            var now = DateTime.Now;
            // Now is passed through its long date string, which holds no time of day, so the
            // parsed value carries only the date.
            var startOfDay = ValueParser.ParseDate(now.ToLongDateString());
            var dayOfWeek = (int)startOfDay.Value.DayOfWeek;
            var weekBeginningDate = startOfDay.Value.AddDays(-dayOfWeek - 7);
            var weekEndingDate = startOfDay.Value.AddDays(-dayOfWeek);
            var result = new DateRange
            {
                BeginDate = areAllRecordsIncludedSinceTheDate ? new DateTime(1900, 1, 1) : weekBeginningDate,
                EndDate = weekEndingDate
            };
            return result;
        }

        /// <summary>
        /// On Wednesday the 15th, the range runs from Sunday the 12th to the 16th, so today is
        /// included.
        /// </summary>
        private static DateRange GetDateRangeForThisWeek(bool areAllRecordsIncludedSinceTheDate)
        {
            var now = DateTime.Now;
            var startOfDay = ValueParser.ParseDate(now.ToLongDateString());
            var dayOfWeek = (int)startOfDay.Value.DayOfWeek;
            var weekBeginningDate = startOfDay.Value.AddDays(-dayOfWeek);
            var result = new DateRange
            {
                BeginDate = areAllRecordsIncludedSinceTheDate ? new DateTime(1900, 1, 1) : weekBeginningDate,
                EndDate = startOfDay.Value.AddDays(1)
            };
            return result;
        }

        /// <summary>
        /// On the 15th, the range runs from the 14th to the 15th. Both ends come from the same
        /// shifted time, so the range stays one day long.
        /// </summary>
        private static DateRange GetDateRangeForYesterday(bool areAllRecordsIncludedSinceTheDate)
        {
            var yesterday = DateTime.Now.AddDays(-1);
            var result = new DateRange
            {
                BeginDate = areAllRecordsIncludedSinceTheDate ? new DateTime(1900, 1, 1) : ValueParser.ParseDate(yesterday.ToLongDateString()),
                EndDate = ValueParser.ParseDate(yesterday.AddDays(1).ToLongDateString()),
            };
            return result;
        }

        /// <summary>
        /// On the 15th, the range runs from the 15th to the 16th.
        /// </summary>
        private static DateRange GetDateRangeForToday(bool areAllRecordsIncludedSinceTheDate)
        {
            var result = new DateRange
            {
                BeginDate = areAllRecordsIncludedSinceTheDate ? new DateTime(1900, 1, 1) : ValueParser.ParseDate(DateTime.Now.ToLongDateString()),
                EndDate = ValueParser.ParseDate(DateTime.Now.AddDays(1).ToLongDateString())
            };
            return result;
        }

        /// <summary>
        /// The range runs from 1 January 1900 to tomorrow's midnight, covering everything up to the
        /// end of today.
        /// </summary>
        private static DateRange GetAllDateRange()
        {
            var result = new DateRange
            {
                BeginDate = new DateTime(1900, 1, 1),
                EndDate = DateTime.Today.AddDays(1)
            };
            return result;
        }

        public static DateRange GetThisMonthDateRange(DateTime now)
        {
            var range = new DateRange();
            var day = now.Day;
            // On the 15th, 14 days are subtracted, which gives the 1st. The range then ends on the
            // 16th.
            range.BeginDate = now.Date.Subtract(new TimeSpan(day - 1, 0, 0, 0));
            range.EndDate = now.Date.AddDays(1);
            return range;
        }

        /// <summary>
        /// AddYears moves 29 February back to 28 February. The end is tomorrow's midnight.
        /// </summary>
        public static DateRange GetLastYearDateRange(DateTime now)
        {
            return new DateRange {
                BeginDate = now.Date.AddYears(-1),
                EndDate = now.Date.AddDays(1) };
        }

        public static DateRange GetPastOneWeekDateRange(DateTime now)
        {
            // Rolling week up to and including today, e.g. on the 15th: the 8th to the 16th.
            return new DateRange {
                BeginDate = now.Date.AddDays(-7),
                EndDate = now.Date.AddDays(1) };
        }

        /// <summary>
        /// For any day in March, the range runs from 1 February to 1 March, because the last day of
        /// February plus one day is the first of this month.
        /// </summary>
        public static DateRange GetLastMonthDateRange(DateTime now)
        {
            return new DateRange { BeginDate = GetFirstDayOfLastMonth(now), EndDate = GetLastDayOfLastMonth(now).AddDays(1) };
        }

        /// <summary>
        /// On 15 March, the range runs from 1 February to 16 March.
        /// </summary>
        public static DateRange GetDateRangeLastMonthUntilTomorrow(DateTime now)
        {
            return new DateRange { BeginDate = GetFirstDayOfLastMonth(now), EndDate = now.Date.AddDays(1) };
        }

        public static DateTime GetFirstDayOfLastMonth(DateTime now)
        {
            var month = now.Month;
            var year = now.Year;
            // January wraps to December of the previous year, so any day in January gives 1
            // December of the year before.
            var previousMonth = month == 1 ? 12 : month - 1;
            var previousYear = month == 1 ? year - 1 : year;
            var monthStartDay = new DateTime(previousYear, previousMonth, 1);
            return monthStartDay;
        }

        public static DateTime GetLastDayOfLastMonth(DateTime now)
        {
            var monthStartDay = new DateTime(now.Year, now.Month, 1);
            // One day before the first of this month, at midnight.
            var monthEndDay = monthStartDay.Date.Subtract(new TimeSpan(1, 0, 0, 0));
            return monthEndDay;
        }
    }

    #region TimePeriod enum

    /// <summary>
    /// GetRangeForTimePeriod maps each member to a range. All is 0, so it is also the default value
    /// of the enum.
    /// </summary>
    public enum TimePeriod
    {
        All,
        Today,
        Yesterday,
        ThisWeek,
        LastWeek,
        NewIssueSettleDate,
        ThisMonth,
        LastMonth,
        LastMonthUntillTomorrow,
        LastYear,
        PAST_ONE_WEEK,
        StartOfDashboardPeriod,
    }

    #endregion TimePeriod enum

}
