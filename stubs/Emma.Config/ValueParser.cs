// Stand-in for the outside Emma.Config library: lenient parsing of text (and database values)
// into nullable values; empty or unparsable input gives null.
using System;
using System.Globalization;

namespace Emma.Config
{
    public static class ValueParser
    {
        public static DateTime? ParseDate(object value)
        {
            if (value is DateTime)
            {
                return (DateTime)value;
            }
            return value == null || value is DBNull ? null : ParseDate(Convert.ToString(value, CultureInfo.CurrentCulture));
        }

        public static DateTime? ParseDate(this string value)
        {
            DateTime result;
            return DateTime.TryParse(value, CultureInfo.CurrentCulture, DateTimeStyles.AllowWhiteSpaces, out result) ? result : (DateTime?)null;
        }

        public static int? ParseInteger(this string value)
        {
            int result;
            return int.TryParse(value, NumberStyles.Integer, CultureInfo.CurrentCulture, out result) ? result : (int?)null;
        }

        public static double? ParseDouble(this string value)
        {
            double result;
            return double.TryParse(value, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.CurrentCulture, out result) ? result : (double?)null;
        }

        public static decimal? ParseDecimal(this string value)
        {
            decimal result;
            return decimal.TryParse(value, NumberStyles.Number | NumberStyles.AllowExponent, CultureInfo.CurrentCulture, out result) ? result : (decimal?)null;
        }

        public static float? ParseFloat(this string value)
        {
            float result;
            return float.TryParse(value, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.CurrentCulture, out result) ? result : (float?)null;
        }
    }
}
