/*
 * Serializable row for one municipal entity in a submission's advisory business section. It holds
 * the entity's location, its advisory business type, any solicited third party and business type,
 * and the last update user and date.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace NorroRen.BusinessModel.Model.G37
{
    [Serializable]
    [ExcludeFromCodeCoverage]
    public class G37MunicipalAdvisoryBusiness : IG37MunicipalAdvisoryBusiness
    {
        public string TransactionId { get; set; }
        public string SubmissionId { get; set; }
        public string G37MunicipalAdvisoryId { get; set; }
        public string State { get; set; }
        public string MunicipalEntityName { get; set; }
        public string City { get; set; }
        public string County { get; set; }
        public string MunicipalAdvisoryBusinessType { get; set; }
        public string SolicitedThirdParty { get; set; }
        public string SolicitedBusinessType { get; set; }
        public DateTime UpateDate { get; set; }
        public string UpdateUser { get; set; }
    }
}
