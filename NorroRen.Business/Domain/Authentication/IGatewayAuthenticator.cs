using GatewayAuthDataModel.DTO;

namespace NorroRen.Business.Domain.Authentication
{
    /// <summary>
    /// Uses a guid as a one-time handle in place of the gateway user id.
    /// </summary>
    public interface IGatewayAuthenticator
    {
        /// <summary>
        /// Generates a guid for a given userId
        /// </summary>
        /// <param name="userId"></param>
        /// <returns></returns>
        string WriteGuid(string userId);

        /// <summary>
        /// Returns a gateway user for a given guid
        /// </summary>
        /// <param name="guid"></param>
        /// <returns></returns>
        User GuidAuthenticate(string guid);
    }
}
