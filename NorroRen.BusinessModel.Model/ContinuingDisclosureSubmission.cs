/*
 * Holds one continuing disclosure submission as a mutable model that XmlSerializer can read and
 * write, with several properties mapped to short element names. The constructor fills most
 * collections with empty lists, so the query methods can walk Issues, Issuers, DisclosureOptions
 * and UserAddedSubmitterSecurities without null checks until a setter replaces them. The selection
 * checks ask each Issuer for its own answer. DetermineSecurityType runs three private helpers in a
 * fixed order and stops at the first non-null result. The disclosure helpers filter
 * DisclosureOptions through static subtype tests on ContinuingDisclosureData.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace NorroRen.BusinessModel.Model
{
    /// <summary>
    /// The class is marked for runtime serialization, and Clone gives callers a second reference
    /// set over the same data.
    /// </summary>
    [Serializable]	
	public class ContinuingDisclosureSubmission : IDocumentSubmission, ISubmission, ICloneable
	{

        /// <summary>
        /// These backing fields hold plain get/set properties. Both facet sets start non-null.
        /// </summary>
        private bool _isModified;
        /// <summary>
        /// The constructor never assigns this, so it stays null until a caller sets
        /// OriginalPublishDate.
        /// </summary>
        private DateTime? _originalPublishDate;
        private SecurityFacets _securityFacets;
        private SecurityFacets _previousSecurityFacets;

        #region Additional Properties 

        public string Cusip9WorkflowPath { get; set; }
        
        public bool CommercialPaperAcknowledgment { get; set; }
        public bool? RuleBasedFiling { get; set; }
        public bool? VoluntaryFiling { get; set; }

        #endregion 

        /// <summary>
        /// AllContacts, the three contacts, SubmissionFilesFromDocuments and
        /// UserAddedSecuritiesIssuers are left unset here, so they start null. XmlSerializer also
        /// runs this constructor before it fills properties from XML, so these defaults apply to
        /// deserialized objects too.
        /// </summary>
        public ContinuingDisclosureSubmission()
        {
            DisclosureOptions = new List<ContinuingDisclosureData>();
            Issuers = new List<Issuer>();
            Documents = new List<Document>();
            // The public setter lets callers or deserialized XML overwrite this default type code.
            Type = "CD";
            SecurityGroupings = new List<SecurityGrouping>();
			UserAddedSubmitterSecurities = new List<SubmitterSecurity>();
            DisclosureType = ContinuingDisclosureType.None;
            Issues = new List<Issue>();
            AssociatedIssuers = new List<Issuer>();
            // Null means the filer has not yet chosen between rule-based and voluntary filing.
            RuleBasedFiling = null;
            VoluntaryFiling = null;
            _securityFacets = new SecurityFacets();
            _previousSecurityFacets = new SecurityFacets();
        }

        #region Contact Properties

        public List<SubmissionContact> AllContacts { get; set; }

        public SubmissionContact SubmitterContact { get; set; }

        public SubmissionContact IssuerContact { get; set; }

        public SubmissionContact ObligorContact { get; set; }
        
        #endregion

        /// <summary>
        /// The attribute fixes the XML element name apart from the property name. Renaming the
        /// property keeps stored XML readable, but changing the string does not.
        /// </summary>
        [XmlElement("SecGrps")]
        public List<SecurityGrouping> SecurityGroupings { get; set; }

        public List<ContinuingDisclosureData> DisclosureOptions { get; set; }

        public ContinuingDisclosureType DisclosureType { get; set; }

        public List<Issuer> Issuers { get; set; }

        /// <summary>
        /// XmlSerializer neither writes nor reads this property. The constructor does not set it
        /// either, so it is null after deserialization.
        /// </summary>
        [XmlIgnore]
        public List<Issuer> UserAddedSecuritiesIssuers { get; set; }

        public List<Issue> Issues { get; set; }

        public List<Document> Documents { get; set; }
        public List<SubmissionFile> SubmissionFilesFromDocuments { get; set; }

        [XmlElement("SubId")]
        public string SubmissionId { get; set; }

        [XmlElement("TranId")]
        public string TransactionId { get; set; }

        public string Status { get; set; }

        [XmlElement("SubPrinTorrotoId")]
        public string SubmittingPrincipalTorrotoId { get; set; }

        /// <summary>
        /// Non-nullable, so it holds DateTime.MinValue until assigned.
        /// </summary>
        [XmlElement("UpDt")]
        public DateTime UpdateDate { get; set; }

        public DateTime? CycleStartTime { get; set; }

        public EmmaTORROTOUserData EmmaTORROTOUserData { get; set; }

        [XmlElement("UpUsr")]
        public string UpdateUser { get; set; }

        [XmlElement("SubMthd")]
        public string SubmissionMethod { get; set; }

        [XmlElement("SubPrinComp")]
        public string SubmittingPrincipalCompany { get; set; }

        #region Security Facet SA

        /// <summary>
        /// The setter stores whatever it is given, including null. The non-null start therefore
        /// holds only until a caller assigns.
        /// </summary>
        public SecurityFacets SecurityFacets
        {
            get
            {
                return _securityFacets;
            }
            set
            {
                _securityFacets = value;
            }
        }

        public SecurityFacets PreviousSecurityFacets
        {
            get
            {
                return _previousSecurityFacets;
            }
            set
            {
                _previousSecurityFacets = value;
            }
        }
        #endregion

        public List<Issuer> AssociatedIssuers { get; set; }

        public string Type { get; set; }

        public bool IsModified
        {
            get { return _isModified; }
            set { _isModified = value; }
        }

        public DateTime? OriginalPublishDate
        {
            get { return _originalPublishDate;  }
            set { _originalPublishDate = value; }
        }
        
        /// <summary>
        /// Throws if Issues has been set to null.
        /// </summary>
        public bool AreAnyIssuesSelectedForContinuingDisclosure()
        {
            // Any issue counts, because no per-issue flag is looked at. One entry in Issues is
            // enough for true.
            if (this.Issues.Count > 0) {
                return true;            
            }
            return false;
        }

        [XmlElement("AssocSecTpe")]
        public string AssociatedSecurityType { get; set; }
		
		public SubmissionStartSelectionType SubmissionStartSelection { get; set; }

        /// <summary>
        /// Checks the direct issuers first, then each grouping's issuers, then the associated
        /// issuers, and finally the user-added securities. The first hit returns true.
        /// </summary>
        public bool AreAnySecuritiesSelectedForContinuingDisclosure()
        {
            // Each Issuer answers through its own method of the same name. The submission only
            // combines their answers.
            if (Issuers != null && Issuers.Count > 0)
            {
                foreach (var issuer in Issuers)
                {
                    if (issuer.AreAnyIssuesSelectedForContinuingDisclosure()) {
                        return true;
                    }
                }                    
            }

            if (SecurityGroupings != null && SecurityGroupings.Count > 0)
            {
				foreach (var securityGrouping in SecurityGroupings)
                {
                    // The grouping's Issuers list is not checked for null before it is walked.
                    foreach (var issuer in securityGrouping.Issuers)
                    {
                        if (issuer.AreAnyIssuesSelectedForContinuingDisclosure())
                        {
                            return true;
                        }
                    }
                }
            }
			
			if (this.AssociatedIssuers != null && this.AssociatedIssuers.Count > 0) 
			{
				foreach(var issuer in AssociatedIssuers) 
				{
					if (issuer.AreAnyIssuesSelectedForContinuingDisclosure()) 
					{
						return true;
					}
				}
			}

            // Unlike the collections above, this one has no null check.
            if (UserAddedSubmitterSecurities.Count > 0)
            {
                // Only the count matters here, so an entry with a null Security still makes the
                // result true.
                return true;
            }

            return false;
        }

        public List<SubmitterSecurity> UserAddedSubmitterSecurities { get; set; }
        
        #region User Session Properties

        public DateTime? SubmissionSavedDateTime { get; set; }

        public string BrowserType { get; set; }

        public string BrowserVersion { get; set; }

        #endregion

        #region Security Type Logic

        /// <summary>
        /// Decided only by the first issue, so a mixed list is classed by its first element.
        /// Issue-type codes are checked before SecurityType.
        /// </summary>
        private string GetIssuesSecurityType()
        {
            // Example: a first issue with IssueType "ABLE" and SecurityType CUSIP6 returns "ABLE",
            // because the type codes are tested first. This helper never returns Cusip9, and it
            // throws if Issues is null.
            if (Issues.Count > 0)
            {
                if (Issues[0].IssueType == "529")
                {
                    return "529";
                }
                if (Issues[0].IssueType == "ABLE")
                {
                    return "ABLE";
                }
                if (Issues[0].IssueType == "OTHERMFS")
                {
                    return "OTHERMFS";
                }
                if (Issues[0].SecurityType == SecurityTypes.CUSIP6)
                {
                    return SecurityTypes.CUSIP6;
                }
                if (Issues[0].SecurityType == SecurityTypes.NonCusip) 
                {
                    return SecurityTypes.NonCusip;
                }
            }

            return null;
        }

        /// <summary>
        /// CUSIP9 only when the first issue of the first issuer has submitter securities. Null
        /// means no answer, so the next source is tried.
        /// </summary>
        private string GetIssuerIssuesSecurityType()
        {
            // The && chain short-circuits, so each [0] index is read only after its list has shown
            // a count above zero. A null IssueList or SubmitterSecurities list still throws.
            if (
                this.Issuers.Count > 0 
                && this.Issuers[0].IssueList.Count > 0
                && this.Issuers[0].IssueList[0].SubmitterSecurities.Count > 0
            ) {
                return SecurityTypes.Cusip9;
            }

            return null;
        }

        private string GetSecurityTypeFromUserAddedSecurities()
        {
            // Only the first entry is looked at. Example: if entry 0 has an empty Cusip9 and entry
            // 1 has one, the result is null.
            if (
                UserAddedSubmitterSecurities != null
                && UserAddedSubmitterSecurities.Count > 0         
                && UserAddedSubmitterSecurities[0].Security != null 
                && !string.IsNullOrEmpty(UserAddedSubmitterSecurities[0].Security.Cusip9)
             ) { 
                return SecurityTypes.Cusip9;           
            }

            return null;
        }

        /// <summary>
        /// Checks in fixed order: the submission's own issues, then issuer issues, then user-added
        /// securities. The first non-null answer wins, and null comes back when none applies.
        /// </summary>
        public string DetermineSecurityType()
        {
            // Example: Issues is empty, and Issuers[0].IssueList[0] has one submitter security.
            // The first helper returns null, the second returns Cusip9, and the user-added
            // securities are never checked.
            string rv = GetIssuesSecurityType();

            if (rv == null)
            {
                rv = GetIssuerIssuesSecurityType();
            }

            if (rv == null)
            {
                rv = GetSecurityTypeFromUserAddedSecurities();
            }

            return rv;
        }
        #endregion

        #region Voluntary Disclosure Helper Methods

        /// <summary>
        /// Reads the stored flag, while GetVoluntaryDisclosures classifies by subtype. The two can
        /// disagree.
        /// </summary>
        public bool AreAnyDisclosuresVoluntary()
        {
            // An empty DisclosureOptions list returns false. A null list throws.
            foreach (var itr in DisclosureOptions)
            {
                if (itr.VoluntaryDisclosureFlag)
                {
                    return true;
                }
            }
            return false;
        }

        public List<ContinuingDisclosureData> GetVoluntaryDisclosures()
        {
            // A new list comes back on each call, but it holds the same option objects. Editing an
            // item therefore changes the matching entry in DisclosureOptions.
            var voluntaryOptions = new List<ContinuingDisclosureData>();

            foreach (var itr in DisclosureOptions)
            {
                if (ContinuingDisclosureData.IsVoluntaryDisclosureSubType(itr.DisclosureSubType))
                {
                    voluntaryOptions.Add(itr);
                }
            }
            return voluntaryOptions;
        }

        public List<ContinuingDisclosureData> GetMandated15c212Disclosures()
        {
            // Works the same way as GetVoluntaryDisclosures, but uses the 15c2-12 subtype test to
            // choose the options.
            var mandatedOptions = new List<ContinuingDisclosureData>();

            foreach (var itr in DisclosureOptions)
            {
                if (ContinuingDisclosureData.Is15c212DisclosureSubType(itr.DisclosureSubType))
                {
                    mandatedOptions.Add(itr);
                }
            }

            return mandatedOptions;
        }

        public List<ContinuingDisclosureData> GetMandated15Ga1Disclosures()
        {
            // Works the same way as GetVoluntaryDisclosures, but uses the 15Ga-1 subtype test to
            // choose the options.
            var mandatedOptions = new List<ContinuingDisclosureData>();

            foreach (var itr in DisclosureOptions)
            {
                if (ContinuingDisclosureData.Is15Ga1DisclosureSubType(itr.DisclosureSubType))
                {
                    mandatedOptions.Add(itr);
                }
            }

            return mandatedOptions;
        }          
        #endregion

        /// <summary>
        /// Shallow copy: the clone shares every list, contact and facet object with the original.
        /// </summary>
        public object Clone()
        {
            // Value members such as IsModified, UpdateDate and the nullable flags are copied, so
            // changing them on the clone leaves the original alone. Adding to a list on either
            // object shows on both.
            return this.MemberwiseClone() as ContinuingDisclosureSubmission;
        }

        public Issuer FindIssuer(string cusip6)
        {
            // Example: searching for "abc123" finds an issuer stored as "ABC123". A null cusip6
            // argument matches nothing, so the method returns null, but a null Issuers list
            // throws.
            foreach (var item in Issuers)
            {
                // Matching ignores case. Throws if any issuer checked before the match has a null
                // Cusip6.
                if (item.Cusip6.Equals(cusip6, StringComparison.InvariantCultureIgnoreCase)) { 
                    return item;
                }
            }
            return null;
        }

        /// <summary>
        /// Short texts joined with ", " in option order. Null entries come out as empty text.
        /// </summary>
        public string DisclosureCategoriesWithShortText
        {
            get
            {
                // Example: two options with short texts "X" and "Y" give "X, Y". No options give
                // an empty string, and a null DisclosureOptions list throws.
                var shortNamesList = DisclosureOptions.Select(cdd => cdd.DisclosureSubTypeShortText).ToList();
                return String.Join(", ", shortNamesList);
            }
        }

        /// <summary>
        /// These three ids have no XmlElement attribute, so XmlSerializer writes them under their
        /// property names.
        /// </summary>
        public string PrincipalTorrotoId { get; set; }
        public string PsoOnBehalfTorrotoId { get; set; }
        public string UserTorrotoId { get; set; }
	}
}
