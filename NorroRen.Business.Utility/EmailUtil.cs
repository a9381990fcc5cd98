namespace NorroRen.Business.Utility
{
    using System.Text.RegularExpressions;

    /// <summary>
    /// The email util.
    /// </summary>
    public class EmailUtil
    {
        /// <summary>
        /// The is email address valid.
        /// </summary>
        /// <param name="emailAddress">
        /// The email address.
        /// </param>
        /// <returns>
        /// The <see cref="bool"/>.
        /// </returns>
        public static bool IsEmailAddressValid(string emailAddress)
        {
            if (!string.IsNullOrEmpty(emailAddress))
            {
                var pattern = @"^\w+([-+.']\w+)*@\w+([-.]\w+)*\.\w+([-.]\w+)*$";

                // A new Regex is built on every call.
                var compare = new Regex(pattern, RegexOptions.IgnoreCase);

                return compare.IsMatch(emailAddress);
            }

            return false;
        }
    }
}
