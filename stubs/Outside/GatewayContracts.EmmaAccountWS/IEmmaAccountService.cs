// Stand-in for the outside GatewayContracts library (namespace EmmaAccountWS): the service contract
// of the portal-account service.
using System;
using System.Collections.Generic;
using System.ServiceModel;
using GatewayContracts.EmmaAccountWS.Model;

namespace GatewayContracts.EmmaAccountWS
{
    [ServiceContract]
    public interface IEmmaAccountService
    {
        [OperationContract] void RegisterUser(EmmaAccount emmaAccount);
        [OperationContract] void SaveAttestation(EmmaAccount emmaAccount);
        [OperationContract] EmmaAccount GetUser(string userAccountId);
        [OperationContract] void UpdateUser(EmmaAccount emmaAccount);
        [OperationContract] void DeleteUser(string userAccountId);
        [OperationContract] string VerifyPin(string userAccountId, string email, string pin);
        [OperationContract] void UpdatePin(string userAccountId, string pin, string updateUser, DateTime updateDate);
        [OperationContract] string EmailInUse(string email);
        [OperationContract] void ConfirmAccount(string userAccountId, string updateUser, DateTime updateDate);
        [OperationContract] void SaveUserTemporaryKey(string userId, string tempKey, string updateUser, DateTime updateDate);
        [OperationContract] string GetUserAccountIdByTemporaryKey(string tempKey);
        [OperationContract] void UpdateEmailOptOut(string userAccountId, bool optOut, string updateUser, DateTime updateDate);
        [OperationContract] List<EmmaAccount> GetExpiredAccounts(DateTime expirationDate);
        [OperationContract] List<EmmaAccount> GetUnconfirmedAccounts(DateTime accountExpireWarningWindowBeginDate);
        [OperationContract] List<LinkedUsers> GetWithdrawnAccounts();
        [OperationContract] void DeleteGatewayMyEmmaLink(string userAccountId);
    }
}
