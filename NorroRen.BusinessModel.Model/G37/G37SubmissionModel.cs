/*
 * Serializable aggregate for one G37 submission. It holds header data (ids, quarter and year, form
 * type, status, submitter and review fields) plus one list per section: contributions, ballot
 * offerings, payments, bond ballot contributions, documents, advisory business, reimbursements and
 * securities business. Ten Is...Available flags start true through the constructor, and seven
 * Is...MarkedNone flags start false. The code here does not tie any flag to its list's contents.
 * Every list starts empty, so callers can add to it straight away unless a setter has replaced it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace NorroRen.BusinessModel.Model.G37
{
    [Serializable]
    [ExcludeFromCodeCoverage]
    public class G37SubmissionModel : IG37SubmissionModel, ISubmission
    {
        public string TransactionId { get; set; }
        public string SubmissionId { get; set; }
        public string SubmissionType { get; set; }
        public string MSRBID { get; set; }
        /// <summary>
        /// Quarter and Year are strings here, unlike the integer Year and Quarter in
        /// G37ResultModel.
        /// </summary>
        public string Quarter { get; set; }
        public string Year { get; set; }
        public string FormType { get; set; }
        public string CommentText { get; set; }
        public string UpdateUser { get; set; }
        public DateTime UpdateDate { get; set; }
        public string Status { get; set; }
        public DateTime? ReceiveDate { get; set; }
        public string CurrentSection { get; set; }
        public bool IsContributionAvailable { get; set; }
        public bool IsPaymentAvailable { get; set; }
        public bool IsBondBallotAvailable { get; set; }
        public bool IsIssuerAvailable { get; set; }
        public bool IsIssuerBDAvailable { get; set; }
        public bool IsIssuerMAAvailable { get; set; }
        public bool IsBallotOfferingAvailable { get; set; }
        public bool IsReimbursementAvailable { get; set; }
        public bool IsMunicipalSecuritiesBusinessAvailable { get; set; }
        public bool IsMunicipalAdvisoryBusinessAvailable { get; set; }
        public string RejectReasonId { get; set; }
        public string ReviewerUserId { get; set; }
        public DateTime? ReviewDate { get; set; }

        /// <summary>
        /// Turns on the availability flag of every section. Values set in an object initializer run
        /// after this constructor body and override these defaults.
        /// </summary>
        public G37SubmissionModel()
        {
            IsContributionAvailable = true;
            IsPaymentAvailable = true;
            IsBondBallotAvailable = true;
            IsIssuerAvailable = true;
            IsIssuerBDAvailable = true;
            IsIssuerMAAvailable = true;
            
            IsMunicipalSecuritiesBusinessAvailable = true ;
            IsMunicipalAdvisoryBusinessAvailable = true;
            IsBallotOfferingAvailable = true;
            IsReimbursementAvailable = true;
        }

        /// <summary>
        /// Field initializers run before the constructor body, so every list exists on a new
        /// object. Each property setter below swaps in the given list reference as is, and null is
        /// not rejected.
        /// </summary>
        private List<IG37Contribution> _contributions = new List<IG37Contribution>();
        private List<IG37BallotOffering> _ballotOfferings = new List<IG37BallotOffering>();
        private List<IG37Payment> _payments = new List<IG37Payment>();
        private List<IG37BondBallotContribution> _bondBallotContributions = new List<IG37BondBallotContribution>();
        private List<IG37Document> _documents = new List<IG37Document>();
        
        private List<IG37MunicipalAdvisoryBusiness> _municipalAdvisoryBusiness= new List<IG37MunicipalAdvisoryBusiness>();
        private List<IG37ReimbursementContribution> _reimbursementContributions = new List<IG37ReimbursementContribution>();

        private List<IG37MunicipalSecuritiesBusiness> _municipalSecuritiesBusiness=new List<IG37MunicipalSecuritiesBusiness>();


        public string SubmittingPrincipalTorrotoId { get; set; }

        /// <summary>
        /// The getter returns the live list, so callers adding to or removing from it change this
        /// submission directly.
        /// </summary>
        public List<IG37Contribution> Contributions
        {
            get { return _contributions; }
            set { _contributions = value; }
        }

        public List<IG37BallotOffering> BallotOfferings
        {
            get { return _ballotOfferings; }
            set { _ballotOfferings = value; }
        }

        public List<IG37Payment> Payments
        {
            get { return _payments; }
            set { _payments = value; }
        }

        public List<IG37BondBallotContribution> BondBallotContributions
        {
            get { return _bondBallotContributions; }
            set { _bondBallotContributions = value; }
        }

        public List<IG37Document> Documents
        {
            get { return _documents; }
            set { _documents = value; }
        }

        public EmmaTORROTOUserData EmmaTORROTOUserData { get; set; }
        public string SubmissionMethod { get; set; }
        public string SubmittingPrincipalCompany { get; set; }

        /// <summary>
        /// An alias over SubmissionType, so reading or writing either name touches the same value.
        /// </summary>
        public string Type
        {
            get { return SubmissionType; }
            set { SubmissionType = value; }
        }

        public List<IG37MunicipalAdvisoryBusiness> MunicipalAdvisoryBusiness
        {
            get { return _municipalAdvisoryBusiness; }
            set { _municipalAdvisoryBusiness = value; }
        }

        public string RoleType { get; set; }
        public bool IsAmendment { get; set; }

        public string TransactionIdForPrepopulate { get; set; }

        public List<IG37ReimbursementContribution> ReimbursementContributions
        {
            get { return _reimbursementContributions; }
            set { _reimbursementContributions = value; }
        }

        public List<IG37MunicipalSecuritiesBusiness> MunicipalSecuritiesBusiness
        {
            get { return _municipalSecuritiesBusiness; }
            set { _municipalSecuritiesBusiness = value; }
        }

        /// <summary>
        /// These flags are plain booleans that default to false. There is no MarkedNone flag for
        /// the issuer sections.
        /// </summary>
        public bool IsContributionMarkedNone { get; set; }
        public bool IsPaymentMarkedNone { get; set; }
        public bool IsBondBallotMarkedNone { get; set; }
        public bool IsReimbursementMarkedNone { get; set; }
        public bool IsMunicipalSecuritiesBusinessMarkedNone { get; set; }
        public bool IsMunicipalAdvisoryBusinessMarkedNone { get; set; }
        public bool IsBallotOfferingMarkedNone { get; set; }
    }
}
