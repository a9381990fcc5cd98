/*
 * Maps a gateway user to a string-keyed dictionary of authorized systems.
 */
using System.Collections.Generic;

namespace NorroRen.Business.Domain.Authentication
{
    public interface IEmmaUserAuthorizedSystemsHelper
    {
        Dictionary<string, string> GetUserAuthorizedSystems(GatewayAuthDataModel.DTO.User user);
    }
}
