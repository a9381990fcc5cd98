/*
 * Pairs a Security with submission-level flags: transaction, CUSIP status, security master and
 * rollup membership, whether the submitter added it, and selection for disclosure or reports.
 * Static helpers convert between Security and SubmitterSecurity lists, filter by CUSIP status and
 * look up by Cusip9. Another helper derives an entry for a replacement CUSIP and fills its parts
 * through CusipValidator.
 */
using NorroRen.BusinessModel.Validation;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;


namespace NorroRen.BusinessModel.Model
{
    [Serializable]
    public class SubmitterSecurity: IEquatable<SubmitterSecurity>
    {
        private bool _forceInclude;

        public SubmitterSecurity()
        {
            OnSecurityMaster = true;
            OnRollup = true;
            IsSubmitterAddedSecurity = false;
            Security = new Security();
        }

        public SubmitterSecurity(Security security)
        {
            OnSecurityMaster = true;
            OnRollup = true;
            IsSubmitterAddedSecurity = false;
            Security = security;
        }

        /// <summary>
        /// The only constructor that takes OnRollup from the caller instead of defaulting it to
        /// true.
        /// </summary>
        public SubmitterSecurity(string cusipStatus, bool onRollup, Security security)
        {
            OnSecurityMaster = true;
            IsSubmitterAddedSecurity = false;
            CusipStatus = cusipStatus;
            OnRollup = onRollup;
            Security = security;
        }

        public SubmitterSecurity(string cusip,
                                 string maturityDate,
                                 string interestRate,
                                 string originalSize,
                                 string initialOfferingPrice,
                                 string cusipStatus,
                                 string securityDescription,
                                 Issue issueToAssociate,
                                 bool isSubmitterAddedSecurity)
        {
            OnSecurityMaster = true;
            OnRollup = true;
            CusipStatus = cusipStatus;
            IsSubmitterAddedSecurity = isSubmitterAddedSecurity;
            Security = new Security(cusip, maturityDate, interestRate, originalSize, initialOfferingPrice, securityDescription, issueToAssociate);
        }

		/// <summary>
		/// These fluent setters change this instance and return it, so calls can be chained after a
		/// constructor.
		/// </summary>
		public SubmitterSecurity WithIssueGuid(string guid)
		{
			IssueGuid = guid;
			return this;
		}
		public SubmitterSecurity WithSelectedForContinuingDisclosure(bool selected)
		{
			SelectedForContinuingDisclosure = selected;
			return this;
		}

		/// <summary>
		/// Builds a fresh entry for a replacement CUSIP and copies only TransactionId and
		/// IssueGuid; CusipStatus, CusipId and the selection flags start at their defaults.
		/// originalSubmitterSecurity and its Security must be non-null.
		/// </summary>
		public static SubmitterSecurity CreateBasedOnNewCusip(SubmitterSecurity originalSubmitterSecurity, Security newSecurity, string newCusip)
		{
			SubmitterSecurity newSubmitterSecurity = new SubmitterSecurity();
			newSubmitterSecurity.TransactionId = originalSubmitterSecurity.TransactionId;
			newSubmitterSecurity.IssueGuid = originalSubmitterSecurity.IssueGuid;

			if (newSecurity == null)
			{
				newSecurity = new Security();
				newSecurity.Cusip9 = newCusip;

				// newCusip needs at least eight characters, each from the validator's table, or
				// CheckDigit throws; GetCusip6 and GetCusipIssue return null for input that does
				// not validate.
				CusipValidator cusipValidator = new CusipValidator(newCusip);
				newSecurity.Cusip6 = cusipValidator.GetCusip6();
				newSecurity.CusipCheckDigit = cusipValidator.CheckDigit.ToString();
				newSecurity.CusipIssueCode = cusipValidator.GetCusipIssue();
			}
			newSubmitterSecurity.Security = newSecurity;
			// These assignments also change a caller-supplied newSecurity, since it is the same
			// object; the new security points back to the old Cusip9 and clears both forward
			// links.
			newSecurity.Issue = originalSubmitterSecurity.Security.Issue;
			newSecurity.OriginalCusip9OfRefundedSecurity = originalSubmitterSecurity.Security.Cusip9;
			newSecurity.NewCusip9OfRefundedSecurity = null;
			newSecurity.NewCusip9OfUnrefundedBalance = null;
			return newSubmitterSecurity;
		}

		/// <summary>
		/// XmlSerializer writes these short element names, such as TranId and Sec, so changing them
		/// changes the serialized output.
		/// </summary>
		[XmlElement("TranId")]
        public string TransactionId { get; set; }
        [XmlElement("Sec")]
        public Security Security { get; set; }
        [XmlElement("IsSubAdSec")]
        public bool IsSubmitterAddedSecurity { get; set; }
        public string CusipId { get; set; }
        public string CusipStatus { get; set; }
        public bool OnRollup { get; set; }
        [XmlElement("OnSecMst")]
        public bool OnSecurityMaster { get; set; }
		[XmlElement("SelCD")]
		public bool SelectedForContinuingDisclosure { get; set; }

		public bool ForceInclude {
			get { return _forceInclude; }
			set { _forceInclude = value; }
		}
        /// <summary>
        /// XmlSerializer does not write this flag, so it does not survive an XML round trip.
        /// </summary>
        [XmlIgnore]
        public bool SelectedForFinancialReport { get; set; }
		public string IssueGuid { get; set; }
        
		/// <summary>
		/// Wraps each Security with default flags, keeping the same order; a null list throws.
		/// </summary>
		public static List<SubmitterSecurity> GetSubmitterSecurities(List<Security> securities)
        {
            List<SubmitterSecurity> ss = new List<SubmitterSecurity>();
            foreach (Security se in securities)
            {
                var temp = new SubmitterSecurity(se);
                ss.Add(temp);
            }
            return ss;
        }

        /// <summary>
        /// Null input gives an empty list; an entry with a null Security adds null.
        /// </summary>
        public static List<Security> GetSecurities(List<SubmitterSecurity> submitterSecurities)
        {
            List<Security> securities = new List<Security>();
            if (submitterSecurities != null)
            {
                foreach (SubmitterSecurity ss in submitterSecurities)
                {
                    var temp = ss.Security;
                    securities.Add(temp);
                }
            }
            return securities;
        }

        public static List<SubmitterSecurity> GetUnderwrittenSubmitterSecurities(List<SubmitterSecurity> securities)
        {
            List<SubmitterSecurity> underwrittenSecurities = new List<SubmitterSecurity>();
            foreach (SubmitterSecurity ss in securities)
            {
                // Exact, case-sensitive status match, so "uw" is excluded; a null or empty status
                // is kept.
                if (ss.CusipStatus == "UW" ||
                    ss.CusipStatus == "PARTUW" ||
                    ss.CusipStatus == "REMARKETED" ||
					ss.CusipStatus == "NOTREMARKETED" ||
                    string.IsNullOrEmpty(ss.CusipStatus))
                {
                    underwrittenSecurities.Add(ss);
                }
            }

            return underwrittenSecurities;
        }

		/// <summary>
		/// Applies the same status filter as GetUnderwrittenSubmitterSecurities, so both return the
		/// same entries.
		/// </summary>
		public static List<SubmitterSecurity> GetFilteredSubmitterSecuritiesOnIssueAndUsed(List<SubmitterSecurity> securities)
		{
			List<SubmitterSecurity> underwrittenSecurities = new List<SubmitterSecurity>();
			foreach (SubmitterSecurity ss in securities)
			{
				if (ss.CusipStatus == "UW" ||
					ss.CusipStatus == "PARTUW" ||
					ss.CusipStatus == "REMARKETED" ||
					ss.CusipStatus == "NOTREMARKETED" ||
					string.IsNullOrEmpty(ss.CusipStatus))
				{
					underwrittenSecurities.Add(ss);
				}
			}

			return underwrittenSecurities;
		}

        /// <summary>
        /// Equal only when CusipId, TransactionId and Security.Cusip9 all match; other and both
        /// Security values must be non-null. List Contains and IndexOf use this through the default
        /// equality comparer.
        /// </summary>
        public bool Equals(SubmitterSecurity other)
        {
            return (CusipId == other.CusipId && TransactionId == other.TransactionId && Security.Cusip9 == other.Security.Cusip9);
        }

        public static bool IsSecurityInList(string cusip9ToFind, List<SubmitterSecurity> submitterSecurities)
        {
            // Exact Cusip9 match with no trimming or case change; a null list throws.
            return submitterSecurities.Find(subSecurity => subSecurity.Security.Cusip9 == cusip9ToFind) != null;
        }
    }    
}
