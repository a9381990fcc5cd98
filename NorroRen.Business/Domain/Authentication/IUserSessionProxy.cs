/*
 * Exposes a readable and writable User2 record from the GatewayWS2Proxy namespace.
 */
using NorroRen.Business.DataAccess.GatewayWS2Proxy;

namespace NorroRen.Business.Domain.Authentication
{
    public interface IUserSessionProxy
    {
        User2 UserData { get; set; }
    }
}
