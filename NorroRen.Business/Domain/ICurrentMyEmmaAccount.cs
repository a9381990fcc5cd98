/*
 * Declares the current EMMA account, its user and gateway IDs, session state and authorized
 * systems.
 */
using GatewayContracts.EmmaAccountWS.Model;

namespace NorroRen.Business.Domain
{
    public interface ICurrentMyEmmaAccount
    {
        EmmaAccount EmmaAccount { get; set; }

        string EmmaAccountUserId { get; }

        string GatewayUserId { get; set; }

        bool MergedUserHasSession { get; }

        string AuthorizedSystems { get; set; }
    }
}
