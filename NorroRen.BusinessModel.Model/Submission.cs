/*
 * Holds one submission's data: its documents, issues, refunding issues, flags, contacts and audit
 * fields. XmlElement attributes map most properties to short XML element names. The constructor
 * creates every list, so the chained With* methods can set fields or append issues and documents
 * and return the same instance. Lookup methods search Issues, RefundingIssues or Documents with
 * LINQ filters, and RemoveRefundingIssue also removes the issue from each document's own refunding
 * list. CUSIP9 values are gathered from each issue's SubmitterSecurities through each entry's
 * Security.
 */
using NorroRen.Business.Utility;
using NorroRen.BusinessModel.Model.SO;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace NorroRen.BusinessModel.Model
{
    /// <summary>
    /// [Serializable] allows runtime binary serialization, while the XmlElement attributes below
    /// govern XML serialization separately.
    /// </summary>
    [Serializable]
    public class Submission : IDocumentSubmission, ISubmission
    {
        /// <summary>
        /// Backing field for IsCdAppliedToAllIssues. Nothing in this class assigns it except that
        /// setter, so it stays null until a caller sets it.
        /// </summary>
        private bool? _isCdAppliedToAllIssues;
        #region Constructor

        /// <summary>
        /// Every list starts empty rather than null, so WithIssue, WithDocuments, the lookups and
        /// the CUSIP9 getters can add to or loop over them on a fresh instance.
        /// </summary>
        public Submission()
        {
            ListOfCusip9OfLatestMaturityWhenNotUnderwritten = new List<string>();
            Documents = new List<Document>();
            Issues = new List<Issue>();
            RefundingIssues = new List<Issue>();
        }

        #endregion

        #region Properties set by hydrate

        /// <summary>
        /// Original XML name: CommPaperAck
        /// </summary>
        [XmlElement("CommPaperAck")]
        public bool CommercialPaperAcknowledgment { get; set; }

        /// <summary>
        /// Original XML name: SubMthd
        /// </summary>
        [XmlElement("SubMthd")]
        public string SubmissionMethod { get; set; }

        /// <summary>
        /// Original XML name: SubId
        /// </summary>
        [XmlElement("SubId")]
        public string SubmissionId { get; set; }

        /// <summary>
        /// Original XML name: TranId
        /// </summary>
        [XmlElement("TranId")]
        public string TransactionId { get; set; }

        /// <summary>
        /// Type and Status carry no XmlElement attribute, so XmlSerializer uses the property names
        /// themselves as element names.
        /// </summary>
        public string Type { get; set; }

        public string Status { get; set; }

        /// <summary>
        /// Original XML name: UpUsr
        /// </summary>
        [XmlElement("UpUsr")]
        public string UpdateUser { get; set; }

        /// <summary>
        /// Original XML name: UpDt
        /// </summary>
        [XmlElement("UpDt")]
        public DateTime UpdateDate { get; set; }

        /// <summary>
        /// Original XML name: Docs
        /// </summary>
        [XmlElement("Docs")]
        public List<Document> Documents { get; set; }

        public List<Issue> Issues { get; set; }
        public Issuer Issuer { get; set; }

        /// <summary>
        /// Original XML name: RefIssues
        /// </summary>
        [XmlElement("RefIssues")]
        public List<Issue> RefundingIssues { get; set; }

        #endregion

        #region Properties set by User

        /// <summary>
        /// XmlIgnore keeps this result out of XML, so it is only set in code, for example through
        /// WithSubmissionInitializationResult.
        /// </summary>
        [XmlIgnore]
        public SubmissionInitializationResult SubmissionInitializationResult { get; set; }

        /// <summary>
        /// Returns a new, empty Submission on every read, so two reads never share an instance. It
        /// serves as the start of a With* chain, as in Submission.New.WithType(...).
        /// </summary>
        public static Submission New
        {
            get { return new Submission(); }
        }

        public EmmaTORROTOUserData EmmaTORROTOUserData { get; set; }

        /// <summary>
        /// Original XML name: OSAvailSt
        /// </summary>
        [XmlElement("OSAvailSt")]
        public string OsAvailabilityStatus { get; set; }

        /// <summary>
        /// Original XML name: PosAvailSt
        /// </summary>
        [XmlElement("PosAvailSt")]
        public string PosAvailabilityStatus { get; set; }

        public bool NoUploadFlag { get; set; }

        /// <summary>
        /// Original XML name: UndWrSprInd
        /// </summary>
        [XmlElement("UndWrSprInd")]
        public string UnderwriterSpreadIndicator { get; set; }

        /// <summary>
        /// Original XML name: UndWrSpr
        /// </summary>
        [XmlElement("UndWrSpr")]
        public decimal? UnderwriterSpread { get; set; }

        /// <summary>
        /// Computed on each access by passing UnderwriterSpread, which may be null, to the utility
        /// formatter. Having no setter, it is skipped by XmlSerializer.
        /// </summary>
        public string UnderwriterSpreadBasisPoint
        {
            get
            {
                return UnderwriterSpreadUtil.GetFormatedUnderwriterSpread(UnderwriterSpread);
            }
         }

        /// <summary>
        /// Original XML name: DocAvailCnt
        /// </summary>
        [XmlElement("DocAvailCnt")]
        public string DocumentAvailabilityContact { get; set; }

        /// <summary>
        /// Original XML name: OfrType
        /// </summary>
        [XmlElement("OfrType")]
        public string OfferingType { get; set; }

        /// <summary>
        /// Original XML name: SecLT2YrsFlg
        /// </summary>
        [XmlElement("SecLT2YrsFlg")]
        public bool SecuritiesMatureLessThan2YearsDiscountFlag { get; set; }

        /// <summary>
        /// Original XML name: SecPutLT2YrsDictFlg
        /// </summary>
        [XmlElement("SecPutLT2YrsDictFlg")]
        public bool SecuritiesPutableLessThan2YearsDiscountFlag { get; set; }

        /// <summary>
        /// Original XML name: SecPutLT9MntExcFlg
        /// </summary>
        [XmlElement("SecPutLT9MntExcFlg")]
        public bool SecuritiesPutableLessThan9MonthsExemptionFlag { get; set; }

        /// <summary>
        /// Original XML name: SecMatLT9MntExcFlg
        /// </summary>
        [XmlElement("SecMatLT9MntExcFlg")]
        public bool SecuritiesMatureLessThan9MonthsExemptionFlag { get; set; }

        /// <summary>
        /// Original XML name: OfrLT1MilExcFlg
        /// </summary>
        [XmlElement("OfrLT1MilExcFlg")]
        public bool OfferingLessThan1000000ExemptionFlag { get; set; }

        /// <summary>
        /// Original XML name:OfrExpSEC15c212SecExcFlgOfr
        /// </summary>
        [XmlElement("OfrExpSEC15c212SecExcFlgOfr")]
        public bool OfferingExemptFromSECRule15c212UnderSectionD1iExemptionFlagLimitedOffering { get; set; }

        /// <summary>
        /// Original XML name: MuniFndSecExcFlg
        /// </summary>
        [XmlElement("MuniFndSecExcFlg")]
        public bool MunicipalFundSecurityExemptionFlag { get; set; }

        /// <summary>
        /// Original XML name: SubPrpTorrotoId
        /// </summary>
        [XmlElement("SubPrpTorrotoId")]
        public string SubmittingPrincipalTorrotoId { get; set; }

        /// <summary>
        /// Original XML name: SubPrpComp
        /// </summary>
        [XmlElement("SubPrpComp")]
        public string SubmittingPrincipalCompany { get; set; }

        /// <summary>
        /// Original XML name: SubDocCnt
        /// </summary>
        [XmlElement("SubDocCnt")]
        public SubmissionContact SubmissionDocumentContact { get; set; }

        /// <summary>
        /// Original XML name: LstCsp9LtsMatNtUW
        /// </summary>
        [XmlElement("LstCsp9LtsMatNtUW")]
        public List<string> ListOfCusip9OfLatestMaturityWhenNotUnderwritten { get; set; }

        public bool IssuerVoluntaryFlag { get; set; }

        public bool? IsCdAppliedToAllIssues
        {
            get { return _isCdAppliedToAllIssues; }
            set { _isCdAppliedToAllIssues = value; }
        }

        /// <summary>
        /// Collects the non-empty Cusip9 values of all issues, in issue order and then security
        /// order, and joins them with a pipe. For example, securities A and B in one issue and C in
        /// the next give "A|B|C", and no issues give an empty string. Duplicates are kept.
        /// </summary>
        public string GetCusip9ListAsString
        {
            get
            {
                List<string> cusip9List = new List<string>();
                foreach (Issue issue in Issues)
                {
                    cusip9List.AddRange(issue.SubmitterSecurities.Where(submitterSecurity => !string.IsNullOrEmpty(submitterSecurity.Security.Cusip9)).Select(submitterSecurity => submitterSecurity.Security.Cusip9));
                }


                return string.Join("|", cusip9List.ToArray());
            }
        }

        /// <summary>
        /// Gathers the same values as GetCusip9ListAsString but returns them as a new list, so a
        /// caller may change it without touching the submission.
        /// </summary>
        public List<string> GetCusip9List
        {
            get
            {
                List<string> cusip9List = new List<string>();
                foreach (Issue issue in Issues)
                {
                    cusip9List.AddRange(issue.SubmitterSecurities.Where(submitterSecurity => !string.IsNullOrEmpty(submitterSecurity.Security.Cusip9)).Select(submitterSecurity => submitterSecurity.Security.Cusip9));
                }
                return cusip9List;
            }
        }

        public DateTime? FirstTransactionUpdateDate { get; set; }

        /// <summary>
        /// Original XML name: DocDiscOpt
        /// </summary>
        [XmlElement("DocDiscOpt")]
        public string DocumentDisclosureOption { get; set; }

        public bool ExcludeRefundedIssueFlag { get; set; }

        public bool ExcludeRefundingIssueFlag { get; set; }

        #endregion

        #region Methods To Mutate And Set Properties

        /// <summary>
        /// Each With* method sets one property or appends to a list and returns this, so calls can
        /// be chained on one instance.
        /// </summary>
        public Submission WithSubmissionId(string submissionId)
        {
            SubmissionId = submissionId;
            return this;
        }

        /// <summary>
        /// Sets the same Status property as WithStatus.
        /// </summary>
        public Submission WithSubmissionStatus(string status)
        {
            Status = status;
            return this;
        }

        public Submission WithUpdateUser(string userName)
        {
            UpdateUser = userName;
            return this;
        }

        /// <summary>
        /// Appends the issue without checking whether one with the same IssueId is already present.
        /// </summary>
        public Submission WithIssue(Issue issue)
        {
            Issues.Add(issue);
            return this;
        }

        public Submission WithType(string submissionType)
        {
            Type = submissionType;
            return this;
        }

        public Submission WithStatus(string status)
        {
            Status = status;
            return this;
        }

        public Submission WithEmmaTORROTOUserData(EmmaTORROTOUserData emmaTORROTOUserData)
        {
            EmmaTORROTOUserData = emmaTORROTOUserData;
            return this;
        }

        /// <summary>
        /// Appends to the existing Documents rather than replacing them, and a null array leaves
        /// the list unchanged.
        /// </summary>
        public Submission WithDocuments(Document[] documentsToAdd)
        {
            if (documentsToAdd != null)
            {
                Documents.AddRange(documentsToAdd);
            }
            return this;
        }

        public Submission WithSubmissionInitializationResult(SubmissionInitializationResult submissionInitializationResult)
        {
            SubmissionInitializationResult = submissionInitializationResult;
            return this;
        }

        #endregion

        /// <summary>
        /// The loop runs over every match instead of stopping at the first, so if several documents
        /// share the id the last one wins. The result is null when none match, and string.Equals
        /// here compares ordinally and case-sensitively.
        /// </summary>
        public Document GetDocumentByDocumentId(string documentId)
        {
            Document returnDoc = null;

            foreach (Document doc in Documents.Where(doc => doc.DocumentId.Equals(documentId)))
            {
                returnDoc = doc;
            }

            return returnDoc;
        }

        /// <summary>
        /// Removes the matching refunding issue from the submission's list first and then from
        /// every document's RefundingIssues. The document loop runs whether or not an issue was
        /// found.
        /// </summary>
        public void RemoveRefundingIssue(string id)
        {
            Issue issue = GetRefundingIssueByIssueId(id);

            if (issue != null)
            {
                RefundingIssues.Remove(issue);
            }

            // List.Remove matches by Issue's Equals, so each document drops only its first entry
            // equal to the found issue.
            foreach (Document doc in Documents)
            {
                doc.RefundingIssues.Remove(issue);
            }
        }

        /// <summary>
        /// The foreach returns on its first item, so this yields the first refunding issue whose
        /// IssueId equals issueId under ordinal comparison, or null. ContainsRefundingIssue is
        /// built on this result.
        /// </summary>
        public Issue GetRefundingIssueByIssueId(string issueId)
        {
            foreach (Issue issue in RefundingIssues.Where(issue => issueId == issue.IssueId))
            {
                return issue;
            }

            return null;
        }

        /// <summary>
        /// Performs the same first-match search as GetRefundingIssueByIssueId, but over Issues.
        /// </summary>
        public Issue GetIssueByIssueId(string issueId)
        {
            foreach (Issue issue in Issues.Where(issue => issueId == issue.IssueId))
            {
                return issue;
            }

            return null;
        }

        public bool ContainsRefundingIssue(string issueId)
        {
            return GetRefundingIssueByIssueId(issueId) != null;
        }

        /// <summary>
        /// Pairs each SubmitterSecurity with its Security across all issues and keeps those whose
        /// Cusip9 matches ignoring case under the invariant culture. It returns the last match, or
        /// null when nothing matches. Unlike GetIssueByCusip, this match is case-insensitive.
        /// </summary>
        public SubmitterSecurity FindCusipByCusip9(string cusip9)
        {
            SubmitterSecurity theSecurity = null;
            IEnumerable<Pair<SubmitterSecurity, Security>> allsecurities = from i in Issues
                                                                           from sec in i.SubmitterSecurities
                                                                           select new Pair<SubmitterSecurity, Security>(sec, sec.Security);
            foreach (SubmitterSecurity security in (from c in allsecurities
                                                    where cusip9.Equals(c.security.Cusip9, StringComparison.InvariantCultureIgnoreCase)
                                                    select c.submitterSecurity))
            {
                theSecurity = security;
            }

            return theSecurity;
        }

        /// <summary>
        /// For each issue, every submitter-added security gets CusipStatus "UW" and OnRollup false,
        /// while securities not added by the submitter are left as they are.
        /// </summary>
        public void SetOnIssueOnRollupForAddedCusips()
        {
            List<SubmitterSecurity> securities;

            //set values for Added cusips
            foreach (Issue issue in Issues)
            {
                securities = issue.SubmitterSecurities;
                foreach (SubmitterSecurity security in securities.Where(security => security.IsSubmitterAddedSecurity))
                {
                    security.CusipStatus = "UW";
                    security.OnRollup = false;
                }

            }
        }

        public Submission WithSubmissionMethod(string submissionMethod)
        {
            SubmissionMethod = submissionMethod;
            return this;
        }

        /// <summary>
        /// Returns the first issue holding a security whose Cusip9 equals cusip exactly (ordinal,
        /// case-sensitive), or null when no issue does.
        /// </summary>
        public Issue GetIssueByCusip(string cusip)
        {
            return this.Issues.FirstOrDefault(issue => issue.SubmitterSecurities.Any(ss => ss.Security.Cusip9 == cusip));
        }
    }
}
