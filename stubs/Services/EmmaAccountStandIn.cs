// Stand-in for the portal-account service (GatewayContracts.EmmaAccountWS.IEmmaAccountService), the
// server EmmaAccountWS calls: answers from what the caller put in, records what clients sent.
using System;
using System.Collections.Generic;
using GatewayContracts.EmmaAccountWS;
using GatewayContracts.EmmaAccountWS.Model;

namespace StandIns.Services
{
    public class EmmaAccountStandIn : StandInService, IEmmaAccountService
    {
        public void RegisterUser(EmmaAccount emmaAccount) { Take(nameof(RegisterUser), emmaAccount); }
        public void SaveAttestation(EmmaAccount emmaAccount) { Take(nameof(SaveAttestation), emmaAccount); }
        public EmmaAccount GetUser(string userAccountId) { return Reply<EmmaAccount>(nameof(GetUser), userAccountId); }
        public void UpdateUser(EmmaAccount emmaAccount) { Take(nameof(UpdateUser), emmaAccount); }
        public void DeleteUser(string userAccountId) { Take(nameof(DeleteUser), userAccountId); }
        public string VerifyPin(string userAccountId, string email, string pin) { return Reply<string>(nameof(VerifyPin), userAccountId, email, pin); }
        public void UpdatePin(string userAccountId, string pin, string updateUser, DateTime updateDate) { Take(nameof(UpdatePin), userAccountId, pin, updateUser, updateDate); }
        public string EmailInUse(string email) { return Reply<string>(nameof(EmailInUse), email); }
        public void ConfirmAccount(string userAccountId, string updateUser, DateTime updateDate) { Take(nameof(ConfirmAccount), userAccountId, updateUser, updateDate); }
        public void SaveUserTemporaryKey(string userId, string tempKey, string updateUser, DateTime updateDate) { Take(nameof(SaveUserTemporaryKey), userId, tempKey, updateUser, updateDate); }
        public string GetUserAccountIdByTemporaryKey(string tempKey) { return Reply<string>(nameof(GetUserAccountIdByTemporaryKey), tempKey); }
        public void UpdateEmailOptOut(string userAccountId, bool optOut, string updateUser, DateTime updateDate) { Take(nameof(UpdateEmailOptOut), userAccountId, optOut, updateUser, updateDate); }
        public List<EmmaAccount> GetExpiredAccounts(DateTime expirationDate) { return Reply<List<EmmaAccount>>(nameof(GetExpiredAccounts), expirationDate); }
        public List<EmmaAccount> GetUnconfirmedAccounts(DateTime accountExpireWarningWindowBeginDate) { return Reply<List<EmmaAccount>>(nameof(GetUnconfirmedAccounts), accountExpireWarningWindowBeginDate); }
        public List<LinkedUsers> GetWithdrawnAccounts() { return Reply<List<LinkedUsers>>(nameof(GetWithdrawnAccounts)); }
        public void DeleteGatewayMyEmmaLink(string userAccountId) { Take(nameof(DeleteGatewayMyEmmaLink), userAccountId); }
    }
}
