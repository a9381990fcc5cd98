/*
 * Caches related-security lists per CUSIP in a dictionary kept in the current HTTP session under
 * one key, so they last across requests for that user. Every method needs an active HttpContext
 * with a session.
 */
using System.Collections.Generic;
using System.Web;
using SecurityMaster.Contracts.Kbs;

namespace NorroRen.Business.Domain
{
    public class SecuritySessionManager : ISecuritySessionManager
    {
        private const string RELATED_SECURITIES = "related-securities";

        public List<RelatedSecurity> GetRelatedCusips(string cusip)
        {
            if (!GetDictionary().ContainsKey(cusip))
            {
                return null;
            }
            return GetDictionary()[cusip];
        }

        /// <summary>
        /// Creates and stores an empty dictionary on first use, so callers never receive null.
        /// </summary>
        private Dictionary<string, List<RelatedSecurity>> GetDictionary()
        {
            if (HttpContext.Current.Session[RELATED_SECURITIES] == null)
            {
                HttpContext.Current.Session[RELATED_SECURITIES] = new Dictionary<string, List<RelatedSecurity>>();
            }
            return HttpContext.Current.Session[RELATED_SECURITIES] as Dictionary<string, List<RelatedSecurity>>;
        }

        /// <summary>
        /// Adds the entry for a new CUSIP, otherwise replaces the stored list.
        /// </summary>
        public void SetRelatedCusips(string cusip, List<RelatedSecurity> securities)
        {
            if (GetRelatedCusips(cusip) == null)
            {
                GetDictionary().Add(cusip, securities);
            }
            else
            {
                GetDictionary()[cusip] = securities;
            }
        }

        /// <summary>
        /// Drops the whole dictionary; the next access recreates it empty.
        /// </summary>
        public void Clear()
        {
            HttpContext.Current.Session.Remove(RELATED_SECURITIES);
        }
    }
}
