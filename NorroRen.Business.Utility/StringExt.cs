namespace NorroRen.Business.Utility
{
    using System;
    using System.Text.RegularExpressions;

    public static class StringExt
    {
        public static string CleanupWhiteSpace(this string value)
        {
            // Any run of spaces, tabs or newlines becomes one space. Leading and trailing runs are
            // also reduced to one space, not trimmed.
            return Regex.Replace(value, @"\s+", " ");
        }

        /// <summary>
        ///     The contains.
        /// </summary>
        /// <param name="source">
        ///     The source.
        /// </param>
        /// <param name="toCheck">
        ///     The to check.
        /// </param>
        /// <param name="comp">
        ///     The comp.
        /// </param>
        /// <returns>
        ///     The <see cref="bool" />.
        /// </returns>
        public static bool Contains(this string source, string toCheck, StringComparison comp)
        {
            // An empty toCheck matches at index 0, so the result is true.
            return source.IndexOf(toCheck, comp) >= 0;
        }
    }
}
