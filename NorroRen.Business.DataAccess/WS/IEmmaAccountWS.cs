/*
 * Declares account operations against a remote service: registering, reading, updating and
 * deleting accounts, PIN checks, confirmation, temporary keys, email opt-out, and queries for
 * unconfirmed, expired and withdrawn accounts. Accounts travel as GatewayContracts EmmaAccount
 * objects. Several write methods take the acting user and the timestamp from the caller.
 */
using System;
using System.Collections.Generic;
using NorroRen.Business.DataAccess.DAO;
using NorroRen.Business.Utility;
using NorroRen.BusinessModel.Model.EmmaAccount;
using SearchCriteria = NorroRen.BusinessModel.Model.UserManagement.SearchCriteria;

namespace NorroRen.Business.DataAccess.WS
{
    public interface IEmmaAccountWS
    {
        void RegisterUser(GatewayContracts.EmmaAccountWS.Model.EmmaAccount emmaAccount);
        void SaveAttestation(GatewayContracts.EmmaAccountWS.Model.EmmaAccount emmaAccount);
        GatewayContracts.EmmaAccountWS.Model.EmmaAccount GetUser(string userAccountId);
        void UpdateUser(GatewayContracts.EmmaAccountWS.Model.EmmaAccount emmaAccount);
        void DeleteUser(string userAccountId);
        /// <summary>
        /// Returns a string rather than a bool, so callers read the outcome from the returned text.
        /// </summary>
        string VerifyPin(string userAccountId, string email, string pin);
        void UpdatePin(string userAccountId, string pin, string updateUser, DateTime updateDate);
        string EmailInUse(string email);
        void ConfirmAccount(string userAccountId, string updateUser, DateTime updateDate);
        void SaveUserTemporaryKey(string userId, string tempKey, string updateUser, DateTime updateDate);
        /// <summary>
        /// Takes the same kind of key that SaveUserTemporaryKey stores and returns an account id as
        /// a string.
        /// </summary>
        string GetUserAccountIdByTemporaryKey(string tempKey);
        void UpdateEmailOptOutFlag(string userAccountId, bool optOutFlag, string updateUser, DateTime updateDate);
        /// <summary>
        /// The date marks the start of an expiry-warning window, not the expiry itself;
        /// GetExpiredAccounts takes the expiration date instead.
        /// </summary>
        List<GatewayContracts.EmmaAccountWS.Model.EmmaAccount> GetUnconfirmedAccounts(DateTime accountExpireWarningWindowBeginDate);
        List<GatewayContracts.EmmaAccountWS.Model.EmmaAccount> GetExpiredAccounts(DateTime expirationDate);
        List<GatewayContracts.EmmaAccountWS.Model.LinkedUsers> GetWithdrawnAccounts();
        void DeleteGatewayMyEmmaLink(string userAccountId);

    }
}
