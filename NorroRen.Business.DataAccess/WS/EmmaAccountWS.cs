/*
 * WCF client for the account service, built on ClientBase, so each method forwards its arguments
 * unchanged over Channel and returns the service's reply. The endpoint comes from the endpointEAS
 * configuration entry unless the constructor replaces its address. No method catches exceptions,
 * so communication and service faults reach the caller as thrown exceptions.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using Emma.Config;
using GatewayContracts.EmmaAccountWS;
using GatewayContracts.EmmaAccountWS.Model;

namespace NorroRen.Business.DataAccess.WS
{
    public class EmmaAccountWS : ClientBase<IEmmaAccountService>, IEmmaAccountWS
    {
        [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
        public EmmaAccountWS() : base("endpointEAS")
        {
            // The address override needs both the GetConfigValuesFromDB flag and the address
            // itself to be non-empty; if either is empty, the address from the named endpoint
            // configuration stays in force. It is applied here, before Channel is first read,
            // because the channel is built from this endpoint.
            if (!string.IsNullOrEmpty(Configuration.Instance.Properties["GetConfigValuesFromDB"]) && !string.IsNullOrEmpty(Configuration.Instance.Properties["EmmaAccountWSEndpointAddress"]))
            {
                Endpoint.Address = new EndpointAddress(Configuration.Instance.Properties["EmmaAccountWSEndpointAddress"]);
            }
        }

        [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
        public void RegisterUser(EmmaAccount emmaAccount)
        {
            Channel.RegisterUser(emmaAccount);
        }

        [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
        public void SaveAttestation(EmmaAccount emmaAccount)
        {
            Channel.SaveAttestation(emmaAccount);
        }

        [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
        public EmmaAccount GetUser(string userAccountId)
        {
            return Channel.GetUser(userAccountId);
        }

        [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
        public void UpdateUser(EmmaAccount emmaAccount)
        {
            Channel.UpdateUser(emmaAccount);
        }

        [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
        public void DeleteUser(string userAccountId)
        {
            Channel.DeleteUser(userAccountId);
        }
        
        /// <summary>
        /// Returns the service's string result as is; this wrapper does not interpret it.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
        public string VerifyPin(string userAccountId, string email, string pin)
        {
            return Channel.VerifyPin(userAccountId, email, pin);
        }

        [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
        public void UpdatePin(string userAccountId, string pin, string updateUser, DateTime updateDate)
        {
            Channel.UpdatePin(userAccountId, pin, updateUser, updateDate);
        }

        /// <summary>
        /// Answers with a string rather than a bool, and the wrapper passes it through without
        /// interpretation.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
        public string EmailInUse(string email)
        {
            return Channel.EmailInUse(email);
        }

        [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
        public void ConfirmAccount(string userAccountId, string updateUser, DateTime updateDate)
        {
            Channel.ConfirmAccount(userAccountId, updateUser, updateDate);
        }

        /// <summary>
        /// Sends the temporary key for the user to the service. GetUserAccountIdByTemporaryKey
        /// below sends a key back to obtain an account id.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
        public void SaveUserTemporaryKey(string userId, string tempKey, string updateUser, DateTime updateDate)
        {
            Channel.SaveUserTemporaryKey(userId, tempKey, updateUser, updateDate);
        }

        [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
        public string GetUserAccountIdByTemporaryKey(string tempKey)
        {
            return Channel.GetUserAccountIdByTemporaryKey(tempKey);
        }

        /// <summary>
        /// The wrapper name ends in Flag, but it calls the UpdateEmailOptOut operation, so search
        /// for that name when tracing the service call.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
        public void UpdateEmailOptOutFlag(string userAccountId, bool optOutFlag, string updateUser, DateTime updateDate)
        {
            Channel.UpdateEmailOptOut(userAccountId, optOutFlag, updateUser, updateDate);
        }

        [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
        public List<EmmaAccount> GetExpiredAccounts(DateTime expirationDate)
        {
            return Channel.GetExpiredAccounts(expirationDate);
        }

        [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
        public List<EmmaAccount> GetUnconfirmedAccounts(DateTime accountExpireWarningWindowBeginDate)
        {
            return Channel.GetUnconfirmedAccounts(accountExpireWarningWindowBeginDate);
        }

        /// <summary>
        /// Unlike the other account queries, this one takes no filter and returns LinkedUsers
        /// rather than EmmaAccount objects.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
        public List<LinkedUsers> GetWithdrawnAccounts()
        {
            return Channel.GetWithdrawnAccounts();
        }

        [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
        public void DeleteGatewayMyEmmaLink(string userAccountId)
        {
            Channel.DeleteGatewayMyEmmaLink(userAccountId);
        }
    }
}
