using System;

namespace NorroRen.Business.Domain
{
    /// <summary>
    /// The string formatter.
    /// </summary>
    public static class StringFormatter
    {
        /// <summary>
        /// These three helpers return null unless the input is exactly 9 characters. For example,
        /// "123456AB7" splits into "123456", "AB", and "7".
        /// </summary>
        public static string GetCusipIssuerFromCusip9(string validatedCusip9)
        {
            if (validatedCusip9 != null && validatedCusip9.Length == 9)
            {
                return validatedCusip9.Substring(0, 6);
            }

            return null;
        }

        public static string GetCusipIssueFromCusip9(string validatedCusip9)
        {
            if (validatedCusip9 != null && validatedCusip9.Length == 9)
            {
                return validatedCusip9.Substring(6, 2);
            }

            return null;
        }

        public static string GetCheckDigitFromCusip9(string validatedCusip9)
        {
            if (validatedCusip9 != null && validatedCusip9.Length == 9)
            {
                return validatedCusip9.Substring(8, 1);
            }

            return null;
        }

        /// <summary>
        /// Null and empty strings are returned as given, so callers get null back rather than an
        /// empty string.
        /// </summary>
        public static string Trimmed(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return value;
            }

            return value.Trim();
        }

        /// <summary>
        /// Gets the domain part of an email address.  Since it is believed to be valid, we use
        /// simple string operations instead of doing an expensive regexp operation.
        /// </summary>
        /// <param name="email">
        /// An email address.
        /// </param>
        /// <returns>
        /// The domain portion of the email address.
        /// </returns>
        public static string GetEmailDomainFromAddress(string email)
        {
            if (email.Contains("@"))
            {
                return email.Substring(email.IndexOf("@", StringComparison.InvariantCultureIgnoreCase) + 1).ToLower();
            }

            return string.Empty;
        }
    }
}
