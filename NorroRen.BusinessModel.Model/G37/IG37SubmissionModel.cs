/*
 * Declares a whole G37 submission as an extension of ISubmission, covering period and form fields,
 * review metadata, and lists of section entries. Most sections have both an availability flag and
 * a marked-none flag, so a section's state is spread over two flags and a list that the interface
 * does not keep consistent.
 */
#region
using System;
using System.Collections.Generic;
#endregion

namespace NorroRen.BusinessModel.Model.G37
{
    public interface IG37SubmissionModel : ISubmission
    {
        String SubmissionType { get; set; }
        string MSRBID { get; set; }
        /// <summary>
        /// Quarter and Year are held as strings, not numbers.
        /// </summary>
        string Quarter { get; set; }
        string Year { get; set; }

        string FormType { get; set; }

        String CommentText { get; set; }

        String CurrentSection { get; set; }

        bool IsContributionAvailable { get; set; }
        bool IsPaymentAvailable { get; set; }
        bool IsBondBallotAvailable { get; set; }

        /// <summary>
        /// The issuer flags have no matching list or marked-none flag here.
        /// </summary>
        bool IsIssuerAvailable { get; set; }
        bool IsIssuerBDAvailable { get; set; }
        bool IsIssuerMAAvailable { get; set; }


        bool IsReimbursementAvailable { get; set; }
        bool IsBallotOfferingAvailable { get; set; }

        /// <summary>
        /// Every list is settable and can be replaced wholesale, and nothing here says whether a
        /// list starts null or empty.
        /// </summary>
        List<IG37Contribution> Contributions { get; set; }
        List<IG37BallotOffering> BallotOfferings { get; set; }
        List<IG37Payment> Payments { get; set; }
        List<IG37BondBallotContribution> BondBallotContributions { get; set; }
        List<IG37Document> Documents { get; set; }

        string RejectReasonId { get; set; }
        string ReviewerUserId { get; set; }
        /// <summary>
        /// Both dates are nullable, so a submission can exist before it is received or reviewed.
        /// </summary>
        DateTime? ReviewDate { get; set; }
        DateTime? ReceiveDate { get; set; }

        string RoleType { get; set; }

        bool IsAmendment { get; set; }

        string TransactionIdForPrepopulate { get; set; }

        bool IsMunicipalSecuritiesBusinessAvailable { get; set; }
        bool IsMunicipalAdvisoryBusinessAvailable { get; set; }

        List<IG37ReimbursementContribution> ReimbursementContributions { get; set; }

        List<IG37MunicipalSecuritiesBusiness> MunicipalSecuritiesBusiness { get; set; }
        List<IG37MunicipalAdvisoryBusiness> MunicipalAdvisoryBusiness { get; set; }

        bool IsContributionMarkedNone { get; set; }
        bool IsPaymentMarkedNone { get; set; }
        bool IsBondBallotMarkedNone { get; set; }
        bool IsReimbursementMarkedNone { get; set; }
        bool IsMunicipalSecuritiesBusinessMarkedNone { get; set; }
        bool IsMunicipalAdvisoryBusinessMarkedNone { get; set; }

        bool IsBallotOfferingMarkedNone { get; set; }
    }
}
