/*
 * Serializable issuer row tied to a transaction and submission, holding the issuer's name, state,
 * city and county and several business classifications. Each classification appears as a
 * Cd-suffixed code property beside a text property, and this class does not keep the two in step.
 * UpateDate and UpdateUser record the last change.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace NorroRen.BusinessModel.Model.G37
{
    [Serializable]
    [ExcludeFromCodeCoverage]
    public class G37Issuer: IG37Issuer
    {
        public string TransactionId { get; set; }
        public string SubmissionId { get; set; }
        public string G37IssuerId { get; set; }
        public string State { get; set; }
        public string IssuerName { get; set; }
        public string MunicipalEntityTypeCd { get; set; }
        public string MunicipalEntityType { get; set; }
        public string MunicipalSecuritiesBusinessTypeCd { get; set; }
        public string MunicipalSecuritiesBusinessType { get; set; }
        public DateTime UpateDate { get; set; }
        public string UpdateUser { get; set; }
        public string BusinessTypeGroupCd { get; set; }
        public string BusinessTypeGroup { get; set; }
        public string MunicipalAdvisoryBusinessTypeCd { get; set; }
        public string MunicipalAdvisoryBusinessType { get; set; }
        public string SolicitedBusinessTypeCd { get; set; }
        public string SolicitedBusinessType { get; set; }
        public string SolicitedThirdParty { get; set; }
        public string IssuerCity { get; set; }
        public string IssuerCounty { get; set; }
    }
}
