/*
 * One numbered link on an issuer home page, with its display text.
 */
using System;

namespace NorroRen.Business.DataAccess.DTO
{
    [Serializable]
    public class IssuerUrl
    {
        public string IssuerHomePageId { get; set; }
        public decimal UrlNumber { get; set; }
        public string Url { get; set; }
        public string DisplayText { get; set; }        
    }
}
