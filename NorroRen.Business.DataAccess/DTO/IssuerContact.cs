/*
 * Holds an issuer's contact and home-page details and builds display strings from them. Each
 * Format method reads only this object's fields and returns a new string; none of them change
 * state. Empty parts are left out, so the output never has stray separators.
 */
using System;
using System.Text;
using NorroRen.BusinessModel.Model;

namespace NorroRen.Business.DataAccess.DTO
{
    [Serializable]
    public class IssuerContact
    {
        public string TorrotoId { get; set; }
        public string IssuerState { get; set; }
        public string IssuerType { get; set; }
        public string PointOfContact { get; set; }
        public string Address { get; set; }
        public string City { get; set; }
        public string State { get; set; }
        public string Zip { get; set; }
        public string Phone { get; set; }
        public string PhoneExt { get; set; }
        public string Email { get; set; }
        public string IssuerHomePageName { get; set; }
        public string IssuerHomePageId { get; set; }
        public string ManagedBy { get; set; }
        public string FormattedManagedBy { get; set; }
        public bool DisplayPresale { get; set; }
        public bool AutoAssign { get; set; }
        public bool IsIssuer { get; set; }
        public DateTime? UpdateDateTime { get; set; }
        public string AdditionalContact1 { get; set; }
        public string AdditionalContact1Url { get; set; }
        public string AdditionalContact2 { get; set; }
        public string AdditionalContact2Url { get; set; }
        public string PayingAgent { get; set; }
        public string PayingAgentUrl { get; set; }
        public string AdditionContactOther { get; set; }
        public string AdditionContactOtherUrl { get; set; }
        public SecurityFacets SecurityFacets { get; set; }

        /// <summary>
        /// Joins only the non-empty parts. A comma follows the city only when state or zip follows
        /// it, and a space goes before state or zip only when something precedes it.
        /// "Austin","TX","78701" gives "Austin, TX 78701"; city alone gives "Austin"; state and zip
        /// alone give "TX 78701".
        /// </summary>
        public string FormatCityStateZip()
        {
            StringBuilder cityStateZip = new StringBuilder();

            // City
            if (!string.IsNullOrEmpty(City))
            {
                cityStateZip.Append(City);
                if (!string.IsNullOrEmpty(State) || !string.IsNullOrEmpty(Zip))
                {
                    cityStateZip.Append(",");
                }
            }
            // State
            if (!string.IsNullOrEmpty(State))
            {
                if (cityStateZip.Length > 0) { cityStateZip.Append(" "); }
                cityStateZip.Append(State);
            }
            // ZipCode
            if (!string.IsNullOrEmpty(Zip))
            {
                if (cityStateZip.Length > 0) { cityStateZip.Append(" "); }
                cityStateZip.Append(Zip);
            }

            return cityStateZip.ToString();
        }

        public string FormatPhone()
        {
            // Values shorter than 10 characters are returned unchanged, and null becomes an empty
            // string, so only full numbers are reformatted.
            if (Phone == null || Phone.Length < 10)
            {
                return Phone ?? string.Empty;
            }

            // Splits after the third and sixth characters and keeps the whole rest: "5125551234"
            // gives "(512) 555-1234". An extension of "12" adds " ext 12".
            StringBuilder sb = new StringBuilder();
            sb.Append("(")
              .Append(Phone.Substring(0, 3))
              .Append(") ")
              .Append(Phone.Substring(3, 3))
              .Append("-")
              .Append(Phone.Substring(6));
            if (!string.IsNullOrEmpty(PhoneExt))
            {
                sb.Append(" ext ")
                  .Append(PhoneExt);
            }

            return sb.ToString();
        }

        /// <summary>
        /// Uses the home-page name, falling back to ManagedBy only when the name is null (an empty
        /// name is kept), and upper-cases the result. With state "TX" the result looks like "CITY
        /// OF X (TX)". Without a state, the result is null if both names are null.
        /// </summary>
        public string FormatOrgWithState()
        {
            if (!string.IsNullOrEmpty(IssuerState))
            {
                return string.Format("{0} ({1})", IssuerHomePageName ?? ManagedBy, IssuerState).ToUpper();
            }
            else
            {
                string orgName = IssuerHomePageName ?? ManagedBy;
                return orgName == null ? null : orgName.ToUpper();
            }
        }

        /// <summary>
        /// Returns " by " plus ManagedBy, with a leading space, only when both names are non-empty
        /// and differ under a case-sensitive comparison. Otherwise it returns an empty string.
        /// </summary>
        public string FormatManagedBy()
        {
            if (String.IsNullOrEmpty(IssuerHomePageName) == false && String.IsNullOrEmpty(ManagedBy) == false)
            {
                if (IssuerHomePageName.Equals(ManagedBy) == false)
                {
                    return string.Format(" by {0}", ManagedBy);
                }
            }
            return string.Empty;
        }
    }
}
