namespace NorroRen.Business.Utility
{
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.Text;

    [ExcludeFromCodeCoverage]
    public static class StringChunk
    {
        /// <summary>
        /// The break large string into chunks.
        /// </summary>
        /// <param name="largeString">
        /// The large string.
        /// </param>
        /// <returns>
        /// The <see cref="List{String}"/> each node listed should be some representation of XML code
        /// </returns>
        public static List<string> BreakLargeStringIntoChunks(string largeString)
        {
            var xmlList = new List<string>();
            var encoder = new UnicodeEncoding();
            // UnicodeEncoding is UTF-16, two bytes per char, so each 32000-byte chunk holds 16000
            // chars. A 40000-char string splits into 16000, 16000 and 8000.
            var byteArray = encoder.GetBytes(largeString);
            var endPosition = 0;

            while (endPosition < byteArray.Length)
            {
                var bytes = new byte[32000];
                int i;

                for (i = 0; i < 32000 && (endPosition < byteArray.Length); ++i)
                {
                    bytes[i] = byteArray[endPosition++];
                }

                var newArray = new byte[i];

                System.Array.Copy(bytes, newArray, i);

                // The even chunk size never splits a char, but a surrogate pair can straddle two
                // chunks. Empty input gives an empty list.
                xmlList.Add(encoder.GetString(newArray));
            }

            return xmlList;
        }
    }
}
