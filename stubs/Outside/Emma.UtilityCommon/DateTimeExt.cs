// Stand-in for the outside Emma.UtilityCommon library: date and time helpers.
using System;

namespace Emma.UtilityCommon
{
    public static class DateTimeExt
    {
        /// <summary>
        /// The same instant with the fraction of its second dropped (kind kept).
        /// </summary>
        public static DateTime TrimMilliseconds(DateTime value)
        {
            return new DateTime(value.Ticks - value.Ticks % TimeSpan.TicksPerSecond, value.Kind);
        }
    }
}
