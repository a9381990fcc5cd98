namespace NorroRen.Business.Utility
{
    using System.Collections;
    using System.Collections.Generic;

    /// <summary>
    /// Custom comparer for comparing each property data.
    /// </summary>
    public class CustomComparer
    {
        /// <summary>
        /// Custom comparer resource by ascending order and null at bottom in ascending order.
        /// </summary>
        /// <param name="x">
        /// The variable to compare, x.
        /// </param>
        /// <param name="y">
        /// The variable to compare, y.
        /// </param>
        /// <returns>Returns an integer value</returns>
        public static int CompareAscNullAtBottom(object x, object y)
        {
            // Compare types first.
            if (x == null && y == null)
            {
                // Two nulls compare as equal.
                return Comparer.Default.Compare(x, y);
            }

            // The type comes from x, or from y when x is null, so a null on either side still
            // takes the string branch for a string column.
            var xTypeFull = x == null ? y.GetType().FullName.ToLower() : x.GetType().FullName.ToLower();
            switch (xTypeFull)
            {
                // Move null values to the end of the list for each column's data if type is string except Rating column since string values encapsulated by xml tags.
                case "system.string":
                    // When either value is a string, the other must be a string or null, or the
                    // cast throws InvalidCastException.
                    var xString = (string)x;
                    var yString = (string)y;
                    // Null and empty are treated alike and sort after any non-empty string, e.g.
                    // ["b", null, "a"] sorts to ["a", "b", null].
                    if (string.IsNullOrEmpty(xString) && !string.IsNullOrEmpty(yString))
                    {
                        return 1;
                    }

                    if (!string.IsNullOrEmpty(xString) && string.IsNullOrEmpty(yString))
                    {
                        return -1;
                    }

                    return Comparer.Default.Compare(x, y);
            }

            // For non-string values, a null sorts after everything.
            if (x == null)
            {
                return 1;
            }

            if (y == null)
            {
                return -1;
            }

            // return the result of the comparison.
            return Comparer.Default.Compare(x, y);
        }

        /// <summary>
        /// Custom comparer resource by desending order and null at bottom in ascending order.
        /// </summary>
        /// <param name="x">
        /// The variable to compare, x.
        /// </param>
        /// <param name="y">
        /// The variable to compare, y.
        /// </param>
        /// <returns>Returns an integer value</returns>
        public static int CompareDescNullAtBottom(object x, object y)
        {
            // Compare types first.
            if (x == null && y == null)
            {
                return Comparer.Default.Compare(x, y);
            }

            var xTypeFull = x == null ? y.GetType().FullName.ToLower() : x.GetType().FullName.ToLower();
            switch (xTypeFull)
            {
                // Move null values to the end of the list for each column's data if type is string except Rating column since string values encapsulated by xml tags.
                case "system.string":
                    var xString = (string)x;
                    var yString = (string)y;
                    // Null and empty compare lower than any non-empty string, the opposite of
                    // CompareAscNullAtBottom. The values themselves still compare ascending.
                    if (string.IsNullOrEmpty(xString) && !string.IsNullOrEmpty(yString))
                    {
                        return -1;
                    }

                    if (!string.IsNullOrEmpty(xString) && string.IsNullOrEmpty(yString))
                    {
                        return 1;
                    }

                    return Comparer.Default.Compare(x, y);
            }

            // Non-string nulls also compare lowest here.
            if (x == null)
            {
                return -1;
            }

            if (y == null)
            {
                return 1;
            }

            // return the result of the comparison.
            return Comparer.Default.Compare(x, y);
        }

        /// <summary>
        /// Verify if provided inputString is an issue hash id or not.
        /// </summary>
        /// <param name="inputString">Provided input string</param>
        /// <returns>Returns boolean value</returns>
        public static bool IsIssueHashId(string inputString)
        {
            if (string.IsNullOrEmpty(inputString))
            {
                return false;
            }

            // Only the length is checked, so any 32-character string counts, whatever its
            // characters.
            return inputString.Length == 32;
        }
    }
}
