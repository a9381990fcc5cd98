namespace NorroRen.Business.Utility
{
    using System;

    /// <summary>
    /// Represents a date range that has a beginning date and an optional ending date.  If
    /// the beginning date is specified and the ending date is not, then ALL dates after the
    /// start date inclusive are valid.
    /// </summary>
    public class DateRange
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DateRange"/> class.
        /// </summary>
        public DateRange()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DateRange"/> class.
        /// </summary>
        /// <param name="begin">
        /// The begin.
        /// </param>
        /// <param name="end">
        /// The end.
        /// </param>
        public DateRange(DateTime? begin, DateTime? end)
        {
            // Neither bound is validated. Either may be null, and begin may be later than end.
            BeginDate = begin;
            EndDate = end;
        }

        /// <summary>
        /// Gets or sets Begin date.
        /// </summary>
        public DateTime? BeginDate { get; set; }

        /// <summary>
        /// Gets or sets EndDate.
        /// </summary>
        public DateTime? EndDate { get; set; }

        /// <summary>
        /// The calculate period dates.
        /// </summary>
        /// <param name="periodType">
        /// The period type.
        /// </param>
        /// <param name="enteredDate">
        /// The entered date.
        /// </param>
        /// <returns>
        /// The <see cref="DateRange"/>.
        /// </returns>
        /// <exception cref="ArgumentException">
        /// Thrown if the period type is not one of the five defined PeriodType values.
        /// </exception>
        public static DateRange CalculatePeriodDates(string periodType, DateTime enteredDate)
        {
            // Matching is exact and case-sensitive against the PeriodType constants. Any other
            // value, including null, reaches the throw.
            switch (periodType)
            {
                case "DAILY":
                    // The daily range keeps the time of day of enteredDate on both ends.
                    return CalculateDailyDates(enteredDate);

                case "WEEKLY":
                    return CalculateWeeklyDates(enteredDate);

                case "MONTHLY":
                    return CalculateMonthlyDates(enteredDate.Month, enteredDate.Year);

                case "QUARTERLY":
                    return GetQuarterlyRange(enteredDate);

                case "YEARLY":
                    return CalculateYearlyDates(enteredDate);
            }

            throw new ArgumentException("Error in DateRange.CalculatePeriodDates - Period Type not invalid: " + periodType);
        }

        /// <summary>
        /// The calculate yearly dates.
        /// </summary>
        /// <param name="enteredDate">
        /// The entered date.
        /// </param>
        /// <returns>
        /// The <see cref="DateRange"/>.
        /// </returns>
        private static DateRange CalculateYearlyDates(DateTime enteredDate)
        {
            // End dates here and in the monthly and quarterly ranges are midnight of the last day,
            // so a timestamp later that day compares greater than EndDate.
            return new DateRange { BeginDate = new DateTime(enteredDate.Year, 1, 1), EndDate = new DateTime(enteredDate.Year, 12, 31) };
        }

        /// <summary>
        /// The calculate daily dates.
        /// </summary>
        /// <param name="enteredDate">
        /// The entered date.
        /// </param>
        /// <returns>
        /// The <see cref="DateRange"/>.
        /// </returns>
        private static DateRange CalculateDailyDates(DateTime enteredDate)
        {
            return new DateRange { BeginDate = enteredDate, EndDate = enteredDate };
        }

        /// <summary>
        /// The calculate weekly dates.
        /// </summary>
        /// <param name="enteredDate">
        /// The entered date.
        /// </param>
        /// <returns>
        /// The <see cref="DateRange"/>.
        /// </returns>
        private static DateRange CalculateWeeklyDates(DateTime enteredDate)
        {
            var calculatedPeriodDates = new DateRange();
            // DateTime.MinValue is special-cased because subtracting days from it throws
            // ArgumentOutOfRangeException.
            if (enteredDate == DateTime.MinValue)
            {
                calculatedPeriodDates.BeginDate = enteredDate;
                calculatedPeriodDates.EndDate = enteredDate;
            }
            else
            {
                // Sunday is 0, so the week runs Sunday to Saturday. A Wednesday (3) gives a begin
                // 3 days earlier and an end 3 days later, both keeping the time of day.
                var dayOfWeek = (int)enteredDate.DayOfWeek;

                // Add negative Offset and reverse operator to move backward to beginning of week
                calculatedPeriodDates.BeginDate = enteredDate.AddDays(-1 * dayOfWeek);

                // Add Offset to beginning date to get last day of week
                calculatedPeriodDates.EndDate = enteredDate.AddDays(-1 * dayOfWeek + 6);
            }

            return calculatedPeriodDates;
        }

        /// <summary>
        /// The calculate monthly dates.
        /// </summary>
        /// <param name="month">
        /// The month.
        /// </param>
        /// <param name="year">
        /// The year.
        /// </param>
        /// <returns>
        /// The <see cref="DateRange"/>.
        /// </returns>
        public static DateRange CalculateMonthlyDates(int month, int year)
        {
            // A month outside 1 to 12 makes the DateTime constructor throw
            // ArgumentOutOfRangeException. February ends on the 28th, or the 29th in a leap year.
            var calculatedPeriodDates = new DateRange { BeginDate = new DateTime(year, month, 1) };

            // To get end date; add one month (=Next Month) and Minus one day (=End date of current Month)
            calculatedPeriodDates.EndDate = calculatedPeriodDates.BeginDate.Value.AddMonths(1).AddDays(-1);
            return calculatedPeriodDates;
        }

        /// <summary>
        /// The get quarterly range.
        /// </summary>
        /// <param name="enteredDate">
        /// The entered date.
        /// </param>
        /// <returns>
        /// The <see cref="DateRange"/>.
        /// </returns>
        private static DateRange GetQuarterlyRange(DateTime enteredDate)
        {
            var year = enteredDate.Year;
            // Dropping the time matters: a timestamp such as 18:00 on a quarter's last day would
            // otherwise fail both that quarter's upper bound and the next quarter's lower bound.
            enteredDate = enteredDate.Date;
            // Quarters cover months 1-3, 4-6, 7-9 and 10-12.
            if (enteredDate <= new DateTime(year, 3, 31))
            {
                return new DateRange(new DateTime?(new DateTime(year, 1, 1)), new DateTime?(new DateTime(year, 3, 31)));
            }

            if (enteredDate >= new DateTime(year, 4, 1) && enteredDate <= new DateTime(year, 6, 30))
            {
                return new DateRange(new DateTime?(new DateTime(year, 4, 1)), new DateTime?(new DateTime(year, 6, 30)));
            }

            if (enteredDate >= new DateTime(year, 7, 1) && enteredDate <= new DateTime(year, 9, 30))
            {
                return new DateRange(new DateTime?(new DateTime(year, 7, 1)), new DateTime?(new DateTime(year, 9, 30)));
            }

            if (enteredDate >= new DateTime(year, 10, 1))
            {
                return new DateRange(new DateTime?(new DateTime(year, 10, 1)), new DateTime?(new DateTime(year, 12, 31)));
            }

            throw new ArgumentException(
                "Error in DateRange.GetQuarterlyRange - Quarter not found for specified date: "
                + enteredDate.ToShortDateString());
        }

        /// <summary>
        /// The get quarterly range.
        /// </summary>
        /// <param name="year">
        /// The year.
        /// </param>
        /// <param name="quarter">
        /// The quarter.
        /// </param>
        /// <returns>
        /// The <see cref="DateRange"/>.
        /// </returns>
        public static DateRange GetQuarterlyRange(int year, string quarter)
        {
            // Only the exact strings "Q1" to "Q4" are accepted. Lowercase or any other value
            // throws ArgumentException.
            switch (quarter)
            {
                case "Q1":
                    return new DateRange(new DateTime?(new DateTime(year, 1, 1)), new DateTime?(new DateTime(year, 3, 31)));
                case "Q2":
                    return new DateRange(new DateTime?(new DateTime(year, 4, 1)), new DateTime?(new DateTime(year, 6, 30)));
                case "Q3":
                    return new DateRange(new DateTime?(new DateTime(year, 7, 1)), new DateTime?(new DateTime(year, 9, 30)));
                case "Q4":
                    return new DateRange(new DateTime?(new DateTime(year, 10, 1)), new DateTime?(new DateTime(year, 12, 31)));
            }

            throw new ArgumentException(string.Format("Error in DateRange.GetQuarterlyRange - Quarter not found for specified year ({0}) and quarter ({1}). ", year, quarter));
        }

        /// <summary>
        /// Valid Period Type.
        /// </summary>
        public class PeriodType
        {
            /// <summary>
            /// Daily
            /// </summary>
            public const string DAILY = "DAILY";

            /// <summary>
            /// Weekly
            /// </summary>
            public const string WEEKLY = "WEEKLY";

            /// <summary>
            /// Monthly
            /// </summary>
            public const string MONTHLY = "MONTHLY";

            /// <summary>
            /// Quarterly
            /// </summary>
            public const string QUARTERLY = "QUARTERLY";

            /// <summary>
            /// Yearly
            /// </summary>
            public const string YEARLY = "YEARLY";
        }
    }
}
