using System;
using System.Collections.Generic;

namespace NorroRen.Business.Domain.GatewayMyEmmaMerge
{
    /// <summary>
    /// Links a MyEmma account to a gateway account when the e-mail addresses match.
    /// </summary>
    public interface IGatewayMyEmmaMerge
    {
        /// <summary>
        /// Returns true if we should merge a given gateway accountId to the myEmma account.
        /// </summary>
        /// <param name="email"></param>
        /// <returns></returns>
        bool ShouldUserMergeToGateway(string email);

        /// <summary>
        /// Returns a list of matching gateway accounts
        /// </summary>
        /// <param name="email"></param>
        /// <returns></returns>
        List<string> GetMatchingGatewayAccounts(string email);

        /// <summary>
        /// Return true if the Gateway account can be successfully merged to the myEmma account
        /// </summary>
        /// <param name="myEmmaEmailAddress"></param>
        /// <param name="gatewayUserId"></param>
        /// <returns></returns>
        bool MergeAccounts(string myEmmaEmailAddress, string gatewayUserId);

        /// <summary>
        /// Returns userAccount from gateway data
        /// </summary>
        /// <param name="gatewayUserId"></param>
        /// <returns></returns>
        string GetMyEmmaUserAccountId(string gatewayUserId);

        /// <summary>
        /// Returns gateway java right - sec and role for programs that are matched to myEmma program IDs
        /// i.e. Short positions, EA, EMMA, EMMA Dataport, EMMA Issuer
        /// </summary>
        /// <param name="gatewayUserId"></param>
        /// <returns></returns>
        Dictionary<string, string> GetMatchingGatewayRights(string gatewayUserId);

        /// <summary>
        /// Return the gateway ID if the Guid is successfully decrypted
        /// </summary>
        /// <param name="guid"></param>
        /// <returns></returns>
        string ValidateEmmaGuid(string guid);

        /// <summary>
        /// If the email does not match any merging email pair, return true
        /// </summary>
        /// <param name="myEmmaEmailAddress"></param>
        /// <returns></returns>
        bool NoMatchingGatewayAccountExists(string myEmmaEmailAddress);

    }
}
