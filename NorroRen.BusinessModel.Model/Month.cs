/*
 * Supplies the twelve months as code/text pairs. The code is the month number as a string and the
 * text is a three-letter English abbreviation, and GetMonthList builds each pair by calling
 * GetMonthText for each number.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace NorroRen.BusinessModel.Model
{
    [Serializable]
    [ExcludeFromCodeCoverage]
    public class Month
    {
        public Month(string monthCode, string monthText)
        {
            MonthCode = monthCode;
            MonthText = monthText;
        }
        public string MonthCode { get; set; }
        public string MonthText { get; set; }

        /// <summary>
        /// Returns a new list on each call in calendar order, from code "1" with "Jan" to code "12"
        /// with "Dec"; codes have no leading zero.
        /// </summary>
        public static List<Month> GetMonthList()
        {
            List<Month> list = new List<Month>();
            for (int i = 1; i <= 12; i++)
            {
                list.Add(new Month(i.ToString(), GetMonthText(i)));
            }
            return list;
        }

        /// <summary>
        /// Accepts only 1 through 12; any other value, such as 0 or 13, throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public static string GetMonthText(int i)
        {
            switch (i)
            {
                case 1:
                    return "Jan";
                case 2:
                    return "Feb";
                case 3:
                    return "Mar";
                case 4:
                    return "Apr";
                case 5:
                    return "May";
                case 6:
                    return "Jun";
                case 7:
                    return "Jul";
                case 8:
                    return "Aug";
                case 9:
                    return "Sep";
                case 10:
                    return "Oct";
                case 11:
                    return "Nov";
                case 12:
                    return "Dec";
                default:
                    throw new ArgumentOutOfRangeException(string.Format("Invalid value for month {0}", i));
            }
        }
    }
}
