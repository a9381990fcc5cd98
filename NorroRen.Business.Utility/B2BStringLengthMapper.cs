namespace NorroRen.Business.Utility
{
    using System.Diagnostics.CodeAnalysis;

    /// <summary>
    ///     A helper class that maps a string to the valid length for the underline Database columns.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class B2BStringLengthMapper
    {
        /// <summary>
        ///     The get string from input.
        /// </summary>
        /// <param name="input">
        ///     The input.
        /// </param>
        /// <param name="maxLength">
        ///     The max length.
        /// </param>
        /// <returns>
        ///     The <see cref="string" />.
        /// </returns>
        public static string GetValidStringFromInput(string input, int maxLength)
        {
            // Null and empty both come back as null, so an empty value is stored as null, never as
            // an empty string.
            if (string.IsNullOrEmpty(input))
            {
                return null;
            }

            // Cuts to the first maxLength characters, e.g. "ABCDEF" with 4 gives "ABCD". A
            // negative maxLength makes Substring throw.
            if (input.Length > maxLength)
            {
                return input.Substring(0, maxLength);
            }

            return input;
        }
    }
}
