/*
 * Serializable row for one entity in a submission's municipal securities business section, giving
 * its name, state, city, county and business type plus the last update user and date.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace NorroRen.BusinessModel.Model.G37
{
    [Serializable]
    [ExcludeFromCodeCoverage]
    public class G37MunicipalSecuritiesBusiness:IG37MunicipalSecuritiesBusiness
    {
        public string TransactionId { get; set; }
        public string SubmissionId { get; set; }
        public string G37MunicipalSecurityId { get; set; }
        public string EntityName { get; set; }
        public string State { get; set; }
        public string City { get; set; }
        public string County { get; set; }
        public string MunicipalSecuritiesBusinessType { get; set; }
        public DateTime UpateDate { get; set; }
        public string UpdateUser { get; set; }
    }
}
