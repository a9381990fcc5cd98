/*
 * Declares a municipal securities business entry linked to a transaction and a submission, with
 * entity name, location, business type and update audit fields. Unlike the advisory entry, it has
 * no solicited fields.
 */
#region

using System;

#endregion

namespace NorroRen.BusinessModel.Model.G37
{
    public interface IG37MunicipalSecuritiesBusiness
    {
        String TransactionId { get; set; }
        String SubmissionId { get; set; }
        String G37MunicipalSecurityId { get; set; }
        String EntityName { get; set; }
        String State { get; set; }
        String City { get; set; }
        String County { get; set; }
        String MunicipalSecuritiesBusinessType { get; set; }
        DateTime UpateDate { get; set; }
        String UpdateUser { get; set; }

    }

}
