/*
 * Describes an issuer that can be picked on an issuer home page, with a selection flag and
 * optional contact details.
 */
using System;

namespace NorroRen.Business.DataAccess.DTO
{
    [Serializable]
    public class IHomeIssuer
    {
        public string IHomeIssuerId { get; set; }
        public string IdType { get; set; }
        public string IssuerName { get; set; }
        public string TorrotoId { get; set; }
        public bool Selected { get; set; }
        public IssuerContact IssuerContact { get; set; }

        /// <summary>
        /// Shortens long names for display: anything over 30 characters becomes its first 30
        /// characters plus "...", so a 35-character name becomes 33 characters.
        /// </summary>
        public string IssuerNameLimited
        {
            get
            {
                if (IssuerName.Length > 30)
                {
                    return IssuerName.Substring(0, 30) + "...";
                }
                else
                {
                    return IssuerName;
                }
            }
        }
    }
}
