/*
 * Pairs an issuer with its submitter securities and exposes display strings for a listing: a
 * security count, the issuer name and the state. Each falls back to a placeholder when its value
 * is missing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;

namespace NorroRen.BusinessModel.Model
{
    [Serializable]
    public class IssuerWithSecurities
    {
        public IssuerWithSecurities()
        {
            SubmitterSecurities = new List<SubmitterSecurity>();
        }

        public Issuer Issuer { get; set; }

        public List<SubmitterSecurity> SubmitterSecurities { get; set; }

        /// <summary>
        /// An empty list yields the HTML-encoded placeholder, so it shows literally on a page
        /// instead of being read as a tag. Otherwise it returns the count as text, e.g. 3 gives
        /// "3".
        /// </summary>
        public string DisplaySubmitterSecuritiesCount
        {
            get
            {
                if (SubmitterSecurities.Count < 1)
                {
                    return HttpUtility.HtmlEncode("<no securities>");
                }
                return SubmitterSecurities.Count.ToString();
            }
        }
        
        /// <summary>
        /// Reads Issuer directly, so Issuer must be set before this is read; a null or empty name
        /// gives the encoded placeholder.
        /// </summary>
        public string DisplayIssuerName
        {
            get
            {
                if (string.IsNullOrEmpty(Issuer.IssuerName))
                {
                    return HttpUtility.HtmlEncode("<no issuer found>");
                }
                return Issuer.IssuerName;
            }
        }

         /// <summary>
         /// A null or empty state shows as a dash, which needs no encoding.
         /// </summary>
         public string DisplayState
        {
            get
            {
                if (string.IsNullOrEmpty(Issuer.State))
                {
                    return "-";
                }
                return Issuer.State;
            }
        }
    }
}
