/*
 * Takes a string-to-string dictionary of authorized systems, the same shape
 * IEmmaUserAuthorizedSystemsHelper returns.
 */
using System.Collections.Generic;

namespace NorroRen.Business.Domain.Authentication
{
    public interface IUserAuthorizedSystems
    {
        void SetUserAuthorizedSystems(Dictionary<string, string> authorizedSystems);
    }
}
