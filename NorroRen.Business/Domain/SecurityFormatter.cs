using System.Collections.Generic;
using NorroRen.BusinessModel.Model;
using NorroRen.BusinessModel.Validation;

namespace NorroRen.Business.Domain
{
    /// <summary>
    /// Formats CUSIP series strings and splits a 9-character CUSIP into its issuer, issue and
    /// check-digit parts.
    /// </summary>
    public class SecurityFormatter
    {
        /// <summary>
        /// Creates a formated string representation of a group of securities (minimum set of 1).
        /// </summary>
        /// <param name="minCusip9">
        /// The Cusip 9.
        /// </param>
        /// <param name="maxCusip9">
        /// The Cusip 9.
        /// </param>
        /// <returns>
        /// The get formatted cusip series string.
        /// </returns>
        public static string GetFormattedCusipSeriesString(string minCusip9, string maxCusip9)
        {
            // if the first cusip and the last cusip are the same, 
            // return a cusip serires with the singular representation
            if (minCusip9 == maxCusip9)
            {
                // Example: "123456AB7" becomes "123456 AB7". Inputs shorter than 6 characters make
                // Substring throw.
                return string.Format("{0} {1}", minCusip9.Substring(0, 6), minCusip9.Substring(6));
            }

            // otherwise return a primary cusip series representation
            return string.Format("{0} {1}-{2}", minCusip9.Substring(0, 6), minCusip9.Substring(6), maxCusip9.Substring(6));
        }

        /// <summary>
        /// Create a formatted string representation of a cusip series from collection of securities..
        /// </summary>
        /// <param name="securities">
        /// The securities.
        /// </param>
        /// <returns>
        /// The get formatted cusip series string from list.
        /// </returns>
        public static string GetFormattedCusipSeriesStringFromList(List<Security> securities)
        {
            // An empty list gives an empty string, and the caller's list is not touched.
            if (securities.Count > 0)
            {
                // sort the securities
                SecuritySorter.SortSecurities(securities, "Cusip9");

                // get the primary and secondary securities
                // get the cusip increments
                string minCusip = securities[0].Cusip9;
                string maxCusip = securities[securities.Count - 1].Cusip9;

                // A null or empty CUSIP at either end of the sorted list yields an empty string
                // instead of a partial range.
                if (string.IsNullOrEmpty(minCusip) || string.IsNullOrEmpty(maxCusip))
                {
                    return string.Empty;
                }

                return GetFormattedCusipSeriesString(minCusip, maxCusip);
            }

            return string.Empty;
        }

        /// <summary>
        /// Maps the "cusip9" value into it's constituent parts.
        /// </summary>
        /// <param name="destination">
        /// The destination.
        /// </param>
        /// <param name="cusip9">
        /// The cusip.
        /// </param>
        /// <param name="validateCusip9">
        /// The validate cusip 9.
        /// </param>
        public static void MapCusip9ToConstituentParts(Security destination, string cusip9, bool validateCusip9)
        {
            // A null destination or empty CUSIP leaves destination unchanged. A value that is not
            // exactly 9 characters sets all three parts to null.
            if (destination != null && !string.IsNullOrEmpty(cusip9))
            {
                if (validateCusip9)
                {
                    CusipValidator validateCusip = new CusipValidator(cusip9);
                    // Replaces the input with the validator's result before splitting it, so the
                    // parts come from the validated form.
                    cusip9 = validateCusip.GetValidCusip();
                }

                destination.Cusip6 = StringFormatter.GetCusipIssuerFromCusip9(cusip9);
                destination.CusipIssueCode = StringFormatter.GetCusipIssueFromCusip9(cusip9);
                destination.CusipCheckDigit = StringFormatter.GetCheckDigitFromCusip9(cusip9);
            }
        }

        /// <summary>
        /// Creates a formated string representation of a group of securities (minimum set of 1).
        /// </summary>
        /// <param name="submitterSecurities">
        /// The submitter securities.
        /// </param>
        /// <returns>
        /// The get formatted cusip series string.
        /// </returns>
        public static string GetFormattedCusipSeriesStringFromList(List<SubmitterSecurity> submitterSecurities)
        {
            return GetFormattedCusipSeriesStringFromList(GetSecuritiesList(submitterSecurities));
        }

        /// <summary>
        /// Abstract the "SecurityList" from GetSubmitterSecurity family of functions so that it may
        /// be further operated upon.
        /// </summary>
        /// <param name="submitterSecurities">
        /// The submitter securities.
        /// </param>
        /// <returns>
        /// List of securities
        /// </returns>
        public static List<Security> GetSecuritiesList(IEnumerable<SubmitterSecurity> submitterSecurities)
        {
            List<Security> securities = new List<Security>();
            foreach (SubmitterSecurity ss in submitterSecurities)
            {
                securities.Add(ss.Security);
            }

            return securities;
        }
    }
}
