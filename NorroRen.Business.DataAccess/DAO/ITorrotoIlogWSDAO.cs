/*
 * Declares a lookup of torroto ids merged under a parent id and a dealer MA organization search by
 * id and name.
 */
using NorroRen.Business.DataAccess.TorrotoIlogWSProxy;
using NorroRen.BusinessModel.Model;
using System.Collections.Generic;

namespace NorroRen.Business.DataAccess.DAO
{
    public interface ITorrotoIlogWSDAO
    {
        List<string> GetMergedTorrotoIds(string parentTorrotoId);
        List<DealerMAOrg> SearchDealerMaOrgs(string torrotoId, string orgName);
    }
}
