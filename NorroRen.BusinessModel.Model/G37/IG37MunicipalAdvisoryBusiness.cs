/*
 * Declares a municipal advisory business entry linked to a transaction and a submission. It names
 * the entity and its state, city and county, the advisory business type and any solicited third
 * party, plus update audit fields.
 */
#region

using System;

#endregion

namespace NorroRen.BusinessModel.Model.G37
{
    public interface IG37MunicipalAdvisoryBusiness
    {
        String TransactionId { get; set; }
        String SubmissionId { get; set; }
        String G37MunicipalAdvisoryId { get; set; }
        String State { get; set; }
        String MunicipalEntityName { get; set; }
        String City { get; set; }
        String County { get; set; }
        String MunicipalAdvisoryBusinessType { get; set; }
        String SolicitedThirdParty { get; set; }
        String SolicitedBusinessType { get; set; }
        DateTime UpateDate { get; set; }
        String UpdateUser { get; set; }

    }

}
