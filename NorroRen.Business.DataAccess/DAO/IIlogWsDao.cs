/*
 * Declares authentication by user name and password or by a GUID, a GUID lookup by user name,
 * rights for a User2 like those Authenticate returns, and organization data lookups.
 */
using NorroRen.Business.DataAccess.GatewayWS2Proxy;
using System.Collections.Generic;

namespace NorroRen.Business.DataAccess.DAO
{
    public interface IIlogWsDao
    {
        User2 Authenticate(string userName, string pwd);
        List<string> GetUserRights(User2 user);

        User2 AuthenticateGuid(string guid);

        string GetGuid(string username);

        List<Organization2> GetMultipleOrgs(string[] torrotoIds);

        Organization2 GetOrgData(string torrotoId);
    }
}
