/*
 * Declares an issuer entry linked to a transaction and a submission, with location fields and
 * several business-type classifications.
 */
#region
using System;

#endregion

namespace NorroRen.BusinessModel.Model.G37
{
    public interface IG37Issuer
    {
        string TransactionId { get; set; }
        string SubmissionId { get; set; }
        string G37IssuerId { get; set; }
        string State { get; set; }
        string IssuerName { get; set; }
        /// <summary>
        /// Each classification comes as a pair: a value ending in Cd and a text value of the same
        /// base name. The interface does not keep the two in step.
        /// </summary>
        string MunicipalEntityTypeCd { get; set; }
        string MunicipalEntityType { get; set; }
        string BusinessTypeGroupCd { get; set; }
        string BusinessTypeGroup { get; set; }
        string MunicipalSecuritiesBusinessTypeCd { get; set; }
        string MunicipalSecuritiesBusinessType { get; set; }
        string MunicipalAdvisoryBusinessTypeCd { get; set; }
        string MunicipalAdvisoryBusinessType { get; set; }
        string SolicitedBusinessTypeCd { get; set; }
        string SolicitedBusinessType { get; set; }
        string SolicitedThirdParty { get; set; }
        /// <summary>
        /// Spelled UpateDate, the same name the payment, advisory, securities and reimbursement
        /// interfaces use, so callers must use this exact spelling.
        /// </summary>
        DateTime UpateDate { get; set; }
        string UpdateUser { get; set; }
        string IssuerCity { get; set; }
        string IssuerCounty { get; set; }
    }
}
