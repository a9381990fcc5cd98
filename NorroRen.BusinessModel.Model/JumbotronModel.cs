/*
 * Serializable cookie name and value with an optional start and end date, both null until set.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace NorroRen.BusinessModel.Model
{
    [Serializable]
    public class JumbotronModel
    {
        public string CookieName { get; set; }
        public string CookieValue { get; set; }
        public DateTime? CookieStartDate { get; set; }
        public DateTime? CookieEndDate { get; set; }
    }
}
