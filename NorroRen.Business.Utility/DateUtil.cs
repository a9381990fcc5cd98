namespace NorroRen.Business.Utility
{
    using System;
    using System.Collections.Generic;
    using System.Web.UI.WebControls;

    using Emma.Config;

    /// <summary>
    /// The date util.
    /// </summary>
    public static class DateUtil
    {
        /// <summary>
        ///     The is valid day for month.
        /// </summary>
        /// <param name="month">
        ///     The month.
        /// </param>
        /// <param name="day">
        ///     The day.
        /// </param>
        /// <returns>
        ///     The <see cref="bool" />.
        /// </returns>
        public static bool IsValidDayForMonth(string month, string day)
        {
            // A non-numeric or null day throws from int.Parse rather than returning false.
            int dayToVerify = int.Parse(day);

            // The month must be a three-letter English abbreviation in this exact case, or the
            // result is false. February accepts 1 to 28, since no year is given.
            switch (month)
            {
                case "Jan":
                case "Mar":
                case "May":
                case "Jul":
                case "Aug":
                case "Oct":
                case "Dec":
                    return dayToVerify > 0 && dayToVerify <= 31;

                case "Feb":
                    return dayToVerify > 0 && dayToVerify <= 28;

                case "Apr":
                case "Jun":
                case "Sep":
                case "Nov":
                    return dayToVerify > 0 && dayToVerify <= 30;
            }

            return false;
        }

        /// <summary>
        /// The get number of days drop key value pair by month.
        /// </summary>
        /// <param name="month">
        /// The month.
        /// </param>
        /// <returns>
        /// The <see cref="List{ListItem}"/>.
        /// </returns>
        public static List<ListItem> GetNumberOfDaysDropKeyValuePairByMonth(int month)
        {
            var listItems = new List<ListItem>();
            int maxDays;

            // Any month other than 2, 4, 6, 9 or 11, including out-of-range values, gets 31 days.
            switch (month)
            {
                case 2:
                    maxDays = 28;
                    break;
                case 4:
                case 6:
                case 9:
                case 11:
                    maxDays = 30;
                    break;
                default:
                    maxDays = 31;
                    break;
            }

            for (int day = 1; day <= maxDays; day++)
            {
                // Text and value are both the plain day number, "1" up to maxDays.
                listItems.Add(new ListItem(day.ToString(), day.ToString()));
            }

            return listItems;
        }

        /// <summary>
        /// If the given date isn't Monday, the associated monday to the dat, otherwise, the given day
        /// </summary>
        /// <param name="date">
        /// The date.
        /// </param>
        /// <returns>
        /// The associated monday
        /// </returns>
        public static DateTime GetAssociatedBusinessMonday(DateTime date)
        {
            // Sunday is 0, which gives -1 here, so a Sunday moves forward one day. A Wednesday (3)
            // moves back 2 days.
            var dayOfWeek = (int)date.DayOfWeek - 1;

            // .Date drops the time, so the result is always midnight.
            return date.Date.AddDays(-1 * dayOfWeek);
        }

        /// <summary>
        /// The <see cref="int"/>.
        /// </summary>
        /// <param name="dt">
        /// The dt.
        /// </param>
        /// <returns>
        /// The <see cref="int"/>.
        /// </returns>
        public static int GetQuarter(DateTime dt)
        {
            int monthNum = dt.Month;
            // Month 5 gives (4 / 3) + 1 = 2.
            return ((monthNum - 1) / 3) + 1;
        }

        /// <summary>
        /// Combines date and time
        /// </summary>
        /// <param name="date">
        /// The date.
        /// </param>
        /// <param name="time">
        /// The time.
        /// </param>
        /// <param name="timeFormatString">
        /// The time Format String.
        /// </param>
        /// <returns>
        /// The <see cref="DateTime"/>.
        /// </returns>
        public static DateTime? CombineDateAndTime(string date, string time, string timeFormatString)
        {
            var tmpDate = ValueParser.ParseDate(date);
            DateTime tmpTime;
            var bTime = DateTime.TryParseExact(time, timeFormatString, System.Globalization.CultureInfo.CurrentCulture, System.Globalization.DateTimeStyles.None, out tmpTime);

            // The result is null when the date does not parse. If only the time fails, the bare
            // date comes back. Only the parsed time of day is added.
            return !tmpDate.HasValue ? (DateTime?)null : (bTime ? tmpDate.Value.Add(tmpTime.TimeOfDay) : tmpDate);
        }
    }
}
