/*
 * Represents a named group of issuers and securities owned by a user. The flag for whether all
 * items are selected for continuing disclosure is not stored: reading it checks every issuer, and
 * setting it writes the value to every issuer. Both lists are created in the constructor, so these
 * helpers can loop over them at once.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Diagnostics.CodeAnalysis;

namespace NorroRen.BusinessModel.Model
{
    [Serializable]
    public class SecurityGrouping
    {
        /// <summary>
        /// Creating both lists here keeps the selection helpers from reading a null Issuers list,
        /// unless a caller assigns null later.
        /// </summary>
        public SecurityGrouping()
        {
            Issuers = new List<Issuer>();
            Securities = new List<SubmitterSecurity>();
        }

        [ExcludeFromCodeCoverage]
        public string GroupingId { get; set; }

        [ExcludeFromCodeCoverage]
        public string Name { get; set; }

        [ExcludeFromCodeCoverage]
        public string TorrotoId { get; set; }
        [ExcludeFromCodeCoverage]
        public string UserId { get; set; }

        public List<SubmitterSecurity> Securities { get; set; }
        public List<Issuer> Issuers { get; set; }

        /// <summary>
        /// Derived from Issuers and marked XmlIgnore, so it is never serialized; after
        /// deserialization its value comes from the issuers' own flags.
        /// </summary>
        [XmlIgnore]
        [ExcludeFromCodeCoverage]
        public bool AllSelectedForContinuingDisclosure
        {
            get
            {
                return AreAllIssuersSelectedForContinuingDisclosure();
            }
            set
            {
                SetAllIssuersCDSelectionToValue(value);
            }
        }

        [XmlIgnore]
        [ExcludeFromCodeCoverage]
        public bool SelectedForContinuingDisclosure { get; set; }

        [ExcludeFromCodeCoverage]
        public int CusipCount { get; set; }

        /// <summary>
        /// Writes the same value to each issuer; with no issuers, nothing changes.
        /// </summary>
        private void SetAllIssuersCDSelectionToValue(bool value)
        {
            foreach(Issuer issuer in Issuers)
            {
                issuer.AllSelectedForContinuingDisclosure = value;
            }
        }

        /// <summary>
        /// An empty group counts as not selected, and any issuer that is not fully selected makes
        /// the result false.
        /// </summary>
        private bool AreAllIssuersSelectedForContinuingDisclosure()
        {
            if ( Issuers.Count == 0 ) { return false; }

            foreach(Issuer issuer in Issuers)
            {
                if(!issuer.AllSelectedForContinuingDisclosure) { return false; }
            }

            return true;
        }

        [ExcludeFromCodeCoverage]
        public bool GroupControlFlag { get; set; }

        [ExcludeFromCodeCoverage]
        public bool EmailNoticeFlag { get; set; }

        [ExcludeFromCodeCoverage]
        public int DesignatedAgentCount { get; set; }
    }
}
