using System;
using System.Xml.Serialization;

namespace NorroRen.BusinessModel.Model.G37
{
    /// <summary>
    /// One organization match returned by an iterative G-37 search.
    /// </summary>
    [Serializable]
    public class G37IterativeSearchResult
    {
        public string TorrotoId { get; set; }
        public string OrgName { get; set; }
        public string AliasName { get; set; }

        /// <summary>
        /// This is not stored in the database, and for client-side display only
        /// </summary>
        [XmlIgnore]
        public string DisplayName
        {
            get
            {
                // With an alias present the name shows as "Alias --> Org". Otherwise only OrgName
                // is shown.
                if (!String.IsNullOrEmpty(this.AliasName))
                {
                    return this.AliasName + " --> " + this.OrgName;
                }
                return this.OrgName;
            }
        }
    }
}
