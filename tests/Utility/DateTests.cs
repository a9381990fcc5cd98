using System;
using System.Linq;
using NorroRen.Business.Utility;
using Xunit;

namespace NorroRen.Tests.Utility
{
    [EnUs]
    public class DateRangeTests
    {
        // The calendar period around a date.
        [Theory]
        [InlineData("DAILY", "2024-06-12T15:00", "2024-06-12T15:00", "2024-06-12T15:00")]
        [InlineData("WEEKLY", "2024-06-12", "2024-06-09", "2024-06-15")]
        [InlineData("WEEKLY", "2024-06-09", "2024-06-09", "2024-06-15")]
        [InlineData("MONTHLY", "2024-02-10", "2024-02-01", "2024-02-29")]
        [InlineData("MONTHLY", "2023-12-31", "2023-12-01", "2023-12-31")]
        [InlineData("QUARTERLY", "2024-05-10", "2024-04-01", "2024-06-30")]
        [InlineData("QUARTERLY", "2024-01-01", "2024-01-01", "2024-03-31")]
        [InlineData("QUARTERLY", "2024-03-31T12:00", "2024-01-01", "2024-03-31")]
        [InlineData("QUARTERLY", "2024-09-30T18:00", "2024-07-01", "2024-09-30")]
        [InlineData("QUARTERLY", "2024-12-31T23:59", "2024-10-01", "2024-12-31")]
        [InlineData("YEARLY", "2024-06-12", "2024-01-01", "2024-12-31")]
        public void CalculatePeriodDates(string periodType, string date, string begin, string end)
        {
            // Weeks run Sunday to Saturday, and a Sunday begins its own week. A month ends on its
            // last day, leap February included. Weekly, monthly and quarterly ranges start and end
            // at midnight; a daily range keeps the given time.
            var range = DateRange.CalculatePeriodDates(periodType, D.T(date));

            Assert.Equal(D.T(begin), range.BeginDate);
            Assert.Equal(D.T(end), range.EndDate);
        }

        [Fact]
        public void WeekOfMinValueStaysAtMinValue()
        {
            // Stepping back to Sunday from DateTime.MinValue would go below the earliest DateTime;
            // both ends stay at MinValue instead of throwing.
            var range = DateRange.CalculatePeriodDates(DateRange.PeriodType.WEEKLY, DateTime.MinValue);

            Assert.Equal(DateTime.MinValue, range.BeginDate);
            Assert.Equal(DateTime.MinValue, range.EndDate);
        }

        [Theory]
        [InlineData("Q1", "2023-01-01", "2023-03-31")]
        [InlineData("Q2", "2023-04-01", "2023-06-30")]
        [InlineData("Q3", "2023-07-01", "2023-09-30")]
        [InlineData("Q4", "2023-10-01", "2023-12-31")]
        public void QuarterOfAYear(string quarter, string begin, string end)
        {
            // Only Q1 to Q4 are known; each range ends at midnight on the quarter's last day.
            var range = DateRange.GetQuarterlyRange(2023, quarter);

            Assert.Equal(D.T(begin), range.BeginDate);
            Assert.Equal(D.T(end), range.EndDate);
        }

        [Fact]
        public void UnknownPeriodOrQuarterThrows()
        {
            // Period names are case-sensitive: "DAILY" is accepted, "daily" throws.
            Assert.Throws<ArgumentException>(() => DateRange.CalculatePeriodDates("daily", D.T("2024-06-12")));
            Assert.Throws<ArgumentException>(() => DateRange.GetQuarterlyRange(2023, "Q5"));
        }
    }

    [EnUs]
    public class TimePeriodUtilTests
    {
        // Ranges from an explicit "now".
        [Fact]
        public void RangesFromAGivenNow()
        {
            var now = D.T("2024-03-15T10:30");

            // End dates are exclusive: this month ends at midnight after now, and last month ends
            // on the first of the current month.
            var thisMonth = TimePeriodUtil.GetThisMonthDateRange(now);
            Assert.Equal(D.T("2024-03-01"), thisMonth.BeginDate);
            Assert.Equal(D.T("2024-03-16"), thisMonth.EndDate);

            var lastMonth = TimePeriodUtil.GetLastMonthDateRange(now);
            Assert.Equal(D.T("2024-02-01"), lastMonth.BeginDate);
            Assert.Equal(D.T("2024-03-01"), lastMonth.EndDate);

            // Last year starts on the same day one year back, at midnight, and runs to tomorrow.
            var lastYear = TimePeriodUtil.GetLastYearDateRange(now);
            Assert.Equal(D.T("2023-03-15"), lastYear.BeginDate);
            Assert.Equal(D.T("2024-03-16"), lastYear.EndDate);

            var untilTomorrow = TimePeriodUtil.GetDateRangeLastMonthUntilTomorrow(now);
            Assert.Equal(D.T("2024-02-01"), untilTomorrow.BeginDate);
            Assert.Equal(D.T("2024-03-16"), untilTomorrow.EndDate);
        }

        [Theory]
        [InlineData("2024-01-20", "2023-12-01", "2023-12-31")]
        [InlineData("2024-03-01", "2024-02-01", "2024-02-29")]
        [InlineData("2024-12-31T23:00", "2024-11-01", "2024-11-30")]
        public void FirstAndLastDayOfLastMonth(string now, string first, string last)
        {
            // The cases cross a year boundary and a leap February, and the time of day is dropped.
            Assert.Equal(D.T(first), TimePeriodUtil.GetFirstDayOfLastMonth(D.T(now)));
            Assert.Equal(D.T(last), TimePeriodUtil.GetLastDayOfLastMonth(D.T(now)));
        }

        // Named periods against the clock; the new-issue window comes from the settings.
        [Fact]
        public void NamedPeriodsAgainstTheClock()
        {
            // These ranges read DateTime.Today, so expected values use the same clock; a run
            // spanning midnight can fail.
            var today = DateTime.Today;
            // DayOfWeek counts Sunday as 0, so this is the Sunday that starts the current week.
            var sunday = today.AddDays(-(int)today.DayOfWeek);

            AssertRange(TimePeriod.Today, today, today.AddDays(1));
            AssertRange(TimePeriod.Yesterday, today.AddDays(-1), today);
            AssertRange(TimePeriod.ThisWeek, sunday, today.AddDays(1));
            AssertRange(TimePeriod.LastWeek, sunday.AddDays(-7), sunday);
            AssertRange(TimePeriod.All, new DateTime(1900, 1, 1), today.AddDays(1));
            // The 25 days back and 90 days ahead must match the configured new-issue window.
            AssertRange(TimePeriod.NewIssueSettleDate, today.AddDays(-25), today.AddDays(90));
            AssertRange(TimePeriod.LastYear, today.AddYears(-1), today.AddDays(1));
            AssertRange(TimePeriod.LastMonthUntillTomorrow, TimePeriodUtil.GetFirstDayOfLastMonth(today), today.AddDays(1));
            AssertRange(TimePeriod.LastMonth, TimePeriodUtil.GetFirstDayOfLastMonth(today), new DateTime(today.Year, today.Month, 1));
            AssertRange(TimePeriod.ThisMonth, new DateTime(today.Year, today.Month, 1), today.AddDays(1));
            // An undefined TimePeriod throws a plain Exception with this exact message, not an
            // ArgumentException.
            Assert.Equal("Invalid Time Period", Assert.Throws<Exception>(() => TimePeriodUtil.GetRangeForTimePeriod((TimePeriod)99)).Message);
        }

        private static void AssertRange(TimePeriod period, DateTime begin, DateTime end)
        {
            var range = TimePeriodUtil.GetRangeForTimePeriod(period);
            Assert.Equal(begin, range.BeginDate);
            Assert.Equal(end, range.EndDate);
        }
    }

    [EnUs]
    public class DateUtilTests
    {
        [Theory]
        [InlineData("Jan", "31", true)]
        [InlineData("Apr", "30", true)]
        [InlineData("Apr", "31", false)]
        [InlineData("Feb", "28", true)]
        [InlineData("Dec", "0", false)]
        [InlineData("Xyz", "1", false)]
        public void IsValidDayForMonth(string month, string day, bool expected)
        {
            // The month is a three-letter English name and the day is text; day 0 and an unknown
            // month are invalid, and February 28 is accepted with no year.
            Assert.Equal(expected, DateUtil.IsValidDayForMonth(month, day));
        }

        [Theory]
        [InlineData(4, 30)]
        [InlineData(12, 31)]
        public void DayDropDownForMonth(int month, int days)
        {
            // Value and Text both hold the day number, from 1 to the month's length.
            var items = DateUtil.GetNumberOfDaysDropKeyValuePairByMonth(month);

            Assert.Equal(Enumerable.Range(1, days).Select(d => d.ToString()), items.Select(i => i.Value));
            Assert.Equal(days.ToString(), items.Last().Text);
        }

        [Theory]
        [InlineData("2024-06-12T15:00", "2024-06-10")]
        [InlineData("2024-06-10", "2024-06-10")]
        [InlineData("2024-06-15", "2024-06-10")]
        public void AssociatedBusinessMonday(string date, string monday)
        {
            // A Saturday maps back to the Monday of its week, and the time of day is dropped.
            Assert.Equal(D.T(monday), DateUtil.GetAssociatedBusinessMonday(D.T(date)));
        }

        [Theory]
        [InlineData("2024-01-01", 1)]
        [InlineData("2024-03-31", 1)]
        [InlineData("2024-04-01", 2)]
        [InlineData("2024-08-01", 3)]
        [InlineData("2024-12-31", 4)]
        public void Quarter(string date, int quarter)
        {
            // Quarter edges fall on the first and last days of months 1, 4, 7 and 10.
            Assert.Equal(quarter, DateUtil.GetQuarter(D.T(date)));
        }

        [Theory]
        [InlineData("06/12/2024", "14:30", "2024-06-12T14:30")]
        [InlineData("06/12/2024", "2pm", "2024-06-12")]
        [InlineData("", "14:30", null)]
        public void CombineDateAndTime(string date, string time, string expected)
        {
            // A time that fails to parse with the format leaves just the date at midnight; an
            // empty date gives null.
            Assert.Equal(D.N(expected), DateUtil.CombineDateAndTime(date, time, "HH:mm"));
        }
    }
}
