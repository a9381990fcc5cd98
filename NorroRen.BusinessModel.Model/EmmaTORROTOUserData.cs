/*
 * Holds a signed-in user's profile and derives permission flags from two sources: the Rights
 * string array, matched against role names read from Configuration on each property read, and the
 * ContactType roles of the user's organization. Submit flags for each disclosure type are true for
 * the matching role or for the supervisor role, and view flags add staff on top of submit.
 * GetUserCDOrganizationTypes maps the organization-based flags to strings, and AllCdPrincipals
 * gathers the ids of the user's CD principals. The per-type principal lists have no setter, so
 * callers fill them in place.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Emma.Config;
using Newtonsoft.Json;
using System.Xml.Serialization;

namespace NorroRen.BusinessModel.Model
{
	/// <summary>
	///		<para>
	///			Revision Def.    Date           Reason		 
	///			T2.0.0           08/08/2011     Refactoring 
	///		</para>
	/// </summary>
	[Serializable]
	public class EmmaTORROTOUserData
	{
		public string UserId { get; set; }

		public string TorrotoId { get; set; }

		public UserName UserName { get; set; }

		public EmmaUserOrganization Organization { get; set; }

		public Address Address { get; set; }

		public Phone Phone { get; set; }

		public Phone Fax { get; set; }

		public string EmailAddress { get; set; }

		public string Title { get; set; }

        /// <summary>
        /// Each Assigned...SubmissionPrincipals list is created once with the object and exposed
        /// only through a getter, so callers add to and remove from the returned list itself;
        /// XmlIgnore keeps every one of them out of XML output.
        /// </summary>
        private readonly List<SubmissionPrincipal> _assignedPrimarySubmissionPrincipals =
            new List<SubmissionPrincipal>();

        [XmlIgnore]
        public List<SubmissionPrincipal> AssignedPrimarySubmissionPrincipals
        {
            get { return _assignedPrimarySubmissionPrincipals; }
        }

        private readonly List<SubmissionPrincipal> _assignedCDSubmissionPrincipals =
            new List<SubmissionPrincipal>();

        [XmlIgnore]
        public List<SubmissionPrincipal> AssignedCDSubmissionPrincipals
        {
            get { return _assignedCDSubmissionPrincipals; }
        }


        private readonly List<SubmissionPrincipal> _assignedFRSubmissionPrincipals =
            new List<SubmissionPrincipal>();
        
        [XmlIgnore]
	    public List<SubmissionPrincipal> AssignedFRSubmissionPrincipals
	    {
            get { return _assignedFRSubmissionPrincipals; }
	    }

        private readonly List<SubmissionPrincipal> _assignedSHORTSubmissionPrincipals =
            new List<SubmissionPrincipal>();
        
        [XmlIgnore]
	    public List<SubmissionPrincipal> AssignedSHORTSubmissionPrincipals
	    {
            get { return _assignedSHORTSubmissionPrincipals; }
	    }

        private readonly List<SubmissionPrincipal> _assignedVOSSubmissionPrincipals =
            new List<SubmissionPrincipal>();
        
        [XmlIgnore]
	    public List<SubmissionPrincipal> AssignedVOSSubmissionPrincipals
	    {
            get { return _assignedVOSSubmissionPrincipals; }
	    }

        private readonly List<SubmissionPrincipal> _assignedPreSaleSubmissionPrincipals =
            new List<SubmissionPrincipal>();
        
        [XmlIgnore]
	    public List<SubmissionPrincipal> AssignedPreSaleSubmissionPrincipals
	    {
            get { return _assignedPreSaleSubmissionPrincipals; }
	    }

        private readonly List<SubmissionPrincipal> _assignedG45SubmissionPrincipals =
            new List<SubmissionPrincipal>();
        
        [XmlIgnore]
	    public List<SubmissionPrincipal> AssignedG45SubmissionPrincipals
	    {
            get { return _assignedG45SubmissionPrincipals; }
	    }

        private readonly List<SubmissionPrincipal> _assignedIPMSubmissionPrincipals =
            new List<SubmissionPrincipal>();

        [XmlIgnore]
        public List<SubmissionPrincipal> AssignedIPMSubmissionPrincipals
        {
            get { return _assignedIPMSubmissionPrincipals; }
        }

        /// <summary>
        /// Role names granted to the user and matched by HasRight; when this is null or empty,
        /// every flag built on HasRight is false, while flags built on organization roles can still
        /// be true.
        /// </summary>
        [XmlIgnore]
        public string[] Rights { get; set; }

		/// <summary>
		/// Exact, case-sensitive match against every entry; for example, Rights {"A","B"} with
		/// disclosureType "a" gives false.
		/// </summary>
		private bool HasRight(String disclosureType)
		{
			if (this.Rights != null && this.Rights.Length > 0)
			{
				return this.Rights.Any(right => right == disclosureType);
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// A missing organization or a missing role list counts as having no role instead of
		/// throwing.
		/// </summary>
		private bool IsContactTypeInOrganizationTypeList(ContactType contactType)
		{
			if (Organization != null && Organization.OrganizationRoles != null)
			{
				return Organization.OrganizationRoles.Any(orgRole => orgRole == contactType);
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// The supervisor role is folded into each CanSubmit flag below, so a supervisor can submit
		/// every disclosure type except G37.
		/// </summary>
		public bool IsTorrotoSupervisor
		{
			get
			{
				return this.HasRight(Configuration.Instance.Properties["TORROTO_SUPERVISOR_ROLE", true]);
			}
		}

		/// <summary>
		/// Staff status only widens the CanView flags: a staff user without a type's own role can
		/// view that type but not submit it.
		/// </summary>
		public bool IsTorrotoStaff
		{
			get
			{
				return this.HasRight(Configuration.Instance.Properties["TORROTO_STAFF_ROLE", true]);
			}
		}

		public bool CanSubmitPM
		{
			get
			{
				return HasRight(Configuration.Instance.Properties["PM_USER_ROLE", true]) || this.IsTorrotoSupervisor;
			}
		}

		/// <summary>
		/// A user holding only the staff role gets true here while CanSubmitPM stays false.
		/// </summary>
		public bool CanViewPM
		{
			get
			{
				return this.CanSubmitPM || this.IsTorrotoStaff;
			}
		}

		public bool CanSubmitCD
		{
			get
			{
				return this.HasRight(Configuration.Instance.Properties["CD_USER_ROLE", true]) || this.IsTorrotoSupervisor;
			}
		}

		public bool CanViewCD
		{
			get
			{
				return CanSubmitCD || IsTorrotoStaff;
			}
		}


        public bool CanSubmitFR
        {
            get
            {
                return this.HasRight(Configuration.Instance.Properties["FR_USER_ROLE", true]) || this.IsTorrotoSupervisor;
            }
        }

		public bool CanViewFR
		{
			get
			{
				return CanSubmitFR || IsTorrotoStaff;
			}
		}

        public bool CanSubmitShort
        {
            get
            {
                return this.HasRight(Configuration.Instance.Properties["SHORT_USER_ROLE", true]) || this.IsTorrotoSupervisor;
            }
        }

		public bool CanViewShort
		{
			get
			{
				return CanSubmitShort || IsTorrotoStaff;
			}
		}

        public bool CanSubmitVOS
        {
            get
            {
                return this.HasRight(Configuration.Instance.Properties["VOLUNTARY_OS_USER_ROLE", true]) || this.IsTorrotoSupervisor;
            }
        }

		public bool CanViewVOS
		{
			get
			{
				return CanSubmitVOS || IsTorrotoStaff;
			}
		}

        public bool CanSubmitPresale
        {
            get
            {
                return this.HasRight(Configuration.Instance.Properties["PRESALE_USER_ROLE", true]) || this.IsTorrotoSupervisor;
            }
        }

		public bool CanViewPresale
		{
			get
			{
				return CanSubmitPresale || IsTorrotoStaff;
			}
		}

        public bool CanSubmitG45
        {
            get
            {
                return this.HasRight(Configuration.Instance.Properties["G45_USER_ROLE", true]) || this.IsTorrotoSupervisor;
            }
        }

		public bool CanViewG45
		{
			get
			{
				return CanSubmitG45 || IsTorrotoStaff;
			}
		}

		public bool HasEmmaTradeReportingRights
		{
			get
			{
				return HasRight(Configuration.Instance.Properties["EMMA_TRADE_REPORT", true]);
			}
		}

		/// <summary>
		/// Unlike the other submit flags, G37 submission does not accept the general supervisor
		/// role; a G37 supervisor gets view access through CanViewG37 instead.
		/// </summary>
		public bool CanSubmitG37
		{
			get
			{
				return HasRight(Configuration.Instance.Properties["G37_USER_ROLE", true]);
			}
		}

		public bool IsG37Supervisor
		{
			get
			{
				return this.HasRight(Configuration.Instance.Properties["G37_SUPERVISOR_ROLE", true]);
			}
		}

		/// <summary>
		/// This and the following Is* flags read the organization's ContactType roles, not Rights,
		/// so granting or removing a right does not change them.
		/// </summary>
		public bool IsDealer
		{
			get
			{
				return this.IsContactTypeInOrganizationTypeList(ContactType.Dealer);
			}
		}

		public bool IsMA
		{
			get
			{
				return this.IsContactTypeInOrganizationTypeList(ContactType.MunicipalAdvisor);
			}
		}

		public bool IsAgent
		{
			get
			{
				return this.IsContactTypeInOrganizationTypeList(ContactType.Agent);
			}
		}

		public bool IsIssuer
		{
			get
			{
				return this.IsContactTypeInOrganizationTypeList(ContactType.Issuer);
			}
		}

		public bool IsFormalIssuer
		{
			get
			{
				return this.IsContactTypeInOrganizationTypeList(ContactType.FormalIssuer);
			}
		}

		public bool IsObligor
		{
			get
			{
				return this.IsContactTypeInOrganizationTypeList(ContactType.Obligor);
			}
		}

		public bool IsFormalObligor
		{
			get
			{
				return this.IsContactTypeInOrganizationTypeList(ContactType.FormalObligor);
			}
		}

		/// <summary>
		/// Dealers and agents that also hold the CD role count as secondary market agents even
		/// without that organization role; every other user needs the SecondaryMarketAgent role
		/// itself.
		/// </summary>
		public bool IsSecondaryMarketAgent
		{
			get
			{
                if(IsDealer || IsAgent)
                {
                    if(this.HasRight(Configuration.Instance.Properties["CD_USER_ROLE", true]))
                    {
                        return true;
                    }
                }

				return this.IsContactTypeInOrganizationTypeList(ContactType.SecondaryMarketAgent);
			}
		}

		/// <summary>
		/// Same rule as IsSecondaryMarketAgent, keyed on the FR role and the
		/// FormalSecondaryMarketAgent organization role.
		/// </summary>
		public bool IsSecondaryMarketAgentFormal
		{
			get
			{
                if (IsDealer || IsAgent)
                {
                    if (this.HasRight(Configuration.Instance.Properties["FR_USER_ROLE", true]))
                    {
                        return true;
                    }
                }

				return this.IsContactTypeInOrganizationTypeList(ContactType.FormalSecondaryMarketAgent);
			}
		}

		/// <summary>
		/// Depends only on formal organization roles and is separate from
		/// HasEmmaTradeReportingRights, which reads Rights.
		/// </summary>
		public bool CanViewTradeReports
		{
			get
			{
				return this.IsFormalIssuer ||
					this.IsFormalObligor;
			}
		}

		public bool IsIPMAgent
		{
			get
			{
				return this.HasRight(Configuration.Instance.Properties["IPMAGENT_USER_ROLE", true]);
			}
		}

		public bool CanViewIssuerDashboard
		{
			get
			{
				return this.IsIPMAgent;
			}
		}

		public bool CanViewG37
		{
			get
			{
				return this.CanSubmitG37 || this.IsG37Supervisor;
			}
		}

		/// <summary>
		/// Each formal type also adds its base type, and entries are not de-duplicated; a user who
		/// is both Issuer and FormalIssuer gets the issuer string, then the issuer string again,
		/// then the formal issuer string.
		/// </summary>
		public List<string> GetUserCDOrganizationTypes()
		{
			List<string> userOrgTypes = new List<string>();

            if (this.IsIssuer)
            {
                userOrgTypes.Add(ContactTypeMapper.GetStringValueForContactType(ContactType.Issuer));
            }

            if (this.IsFormalIssuer)
            {
                userOrgTypes.Add(ContactTypeMapper.GetStringValueForContactType(ContactType.Issuer));
                userOrgTypes.Add(ContactTypeMapper.GetStringValueForContactType(ContactType.FormalIssuer));
            }

            if (this.IsObligor)
            {
                userOrgTypes.Add(ContactTypeMapper.GetStringValueForContactType(ContactType.Obligor));
            }

            if (this.IsFormalObligor)
            {
                userOrgTypes.Add(ContactTypeMapper.GetStringValueForContactType(ContactType.Obligor));
                userOrgTypes.Add(ContactTypeMapper.GetStringValueForContactType(ContactType.FormalObligor));
            }

            // IsSecondaryMarketAgent can be true through the dealer-or-agent plus CD role rule, so
            // this string can appear when the organization lacks that role.
            if (this.IsSecondaryMarketAgent)
            {
                userOrgTypes.Add(ContactTypeMapper.GetStringValueForContactType(ContactType.SecondaryMarketAgent));
            }

            if (this.IsSecondaryMarketAgentFormal)
            {
                userOrgTypes.Add(ContactTypeMapper.GetStringValueForContactType(ContactType.SecondaryMarketAgent));
                userOrgTypes.Add(ContactTypeMapper.GetStringValueForContactType(ContactType.FormalSecondaryMarketAgent));
            }

			return userOrgTypes;
		}

		/// <summary>
		/// Union keeps the first occurrence of each id, listing merged ids of all CD principals
		/// first and then principals' own ids not yet seen. For example, principal P merged from
		/// {M} and principal Q give M, P, Q, followed by the user's own id. With no principals, the
		/// result is just the user's id.
		/// </summary>
		public List<String> AllCdPrincipals()
		{
			List<String> thesePrincipals = this._assignedCDSubmissionPrincipals
			                                   .SelectMany(p => p.MergedTorrotoIds)
			                                   .Union(this._assignedCDSubmissionPrincipals.Select(p => p.TorrotoId))
			                                   .ToList();

			// Appended after Union with no check, so the user's id appears even when it matches a
			// principal's id.
			thesePrincipals.Add(this.TorrotoId);

			return thesePrincipals;
		}
	}
}
