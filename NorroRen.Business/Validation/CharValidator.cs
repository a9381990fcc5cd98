/*
 * Removes control characters below code 32 from a string, turning each line feed into a single
 * space, and returns null or empty input unchanged.
 */
using System.Text;

namespace NorroRen.Business.Validation
{
    public static class CharValidator
    {
        /// <summary>
        /// Removes non-printable charcters from a string.
        /// </summary>
        /// <param name="initialString">the original string</param>
        /// <returns>The rewritten string</returns>
        public static string StripNonPrintable(string initialString)
        {
            var builder = new StringBuilder();

            if (!string.IsNullOrEmpty(initialString))
            {
                foreach (var character in initialString)
                {
                    var asciiCode = (int)character;
                    // A Windows line ending "\r\n" becomes one space, because CR (13) is dropped
                    // while LF (10) becomes a space; tab is dropped too, and code 127 and above
                    // are kept.
                    if (asciiCode < 32)
                    {
                        if (asciiCode == 10)
                        {
                            builder.Append(" ");
                        }
                        builder.Append(string.Empty);
                    }
                    else
                    {
                        builder.Append(character);
                    }
                }
                return builder.ToString();
            }
            
            // Reached only for null or empty input, which is returned as is.
            return initialString;
        }
    }
}
