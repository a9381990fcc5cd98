/*
 * Wraps a shared web service gateway client for user and organization lookups and invitations,
 * turning proxy results into business-model types. Every instance and static method goes through
 * one static client created once for the type. Invitation methods translate the contact type to a
 * gateway role, call the gateway, and turn any return code other than 100 into a logged exception.
 * Bulk organization lookups split the id list by GatewayPartitionSize, call an overridable
 * per-partition method for each piece, and concatenate the results in partition order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using log4net;
using System.Diagnostics.CodeAnalysis;
using NorroRen.BusinessModel.Model;
using NorroRen.Business.DataAccess.GatewayWS2Proxy;
using Emma.Config;
using NorroRen.Business.DataAccess.Authentication;
using NorroRen.Business.Utility;

namespace NorroRen.Business.DataAccess.DAO
{
    public class GatewayUserDAO : IGatewayUserDAO
    {
        /// <summary>
        /// Static, so every instance and both static methods share one client built at type
        /// initialization; the partition size given to a constructor has no effect on it.
        /// </summary>
        private static readonly GatewayWS2Client service = WebServiceFactory.Create<GatewayWS2Client, IGatewayWS2>(null);
        /// <summary>
        /// Partition size that the parameterless constructor passes on.
        /// </summary>
        private const int _defaultGatewayPartitionSize = 250;

        public GatewayUserDAO(int gatewayPartitionSize)
        {
            this.GatewayPartitionSize = gatewayPartitionSize;
        }

        [ExcludeFromCodeCoverage]
        public GatewayUserDAO() : this(_defaultGatewayPartitionSize) { }


        /// <summary>
        /// Read on every bulk call, so changing it after construction affects later
        /// GetMultipleOrgNames and GetMultipleOrgConfirmationStatuses calls.
        /// </summary>
        public int GatewayPartitionSize { get; set; }

        public void SendInvitationToUserByEmailAddress(string userId, string emailAddress, ContactType contactType)
        {
            // GetRoleTypeFromContactType returns null for an unmapped contact type, and .Value
            // then throws InvalidOperationException before the gateway is called.
            IdentifyUserByEmailResponse response = service.IdentifyUserByEmail(userId, emailAddress, GetRoleTypeFromContactType(contactType).Value);
            // Only a return code of 100 counts as success; any other code is logged to the
            // "Exception" logger and thrown as a plain Exception carrying the email address.
            if (response.RetCode != 100)
            {
                string errMsg = string.Format("Error Identifying User in SendInvitationToUserByEmailAddress: {0}", emailAddress);
                LogManager.GetLogger("Exception").Error(errMsg);
                throw new Exception(errMsg);
            }
        }

        public void SendInvitationToUserByTorrotoId(string userId, string torrotoId, ContactType contactType)
        {
            IdentifyUserByMSRBIDResponse response = service.IdentifyUserByMSRBID(userId, torrotoId, GetRoleTypeFromContactType(contactType).Value);
            // Same success rule as the email variant, with the id in the message instead.
            if (response.RetCode != 100)
            {
                string errMsg = string.Format("Error Identifying User in SendInvitationToUserByTorrotoId {0}", torrotoId);
                LogManager.GetLogger("Exception").Error(errMsg);
                throw new Exception(errMsg);
            }
        }

        /// <summary>
        /// Same behavior as SendInvitationToUserByEmailAddress, but callable without an instance
        /// because it uses the static client.
        /// </summary>
        [Obsolete("please use SendInvitationToUserByEmailAddress")]
        [ExcludeFromCodeCoverage]
        public static void IdentifyUserByEmail(string userId, string emailAddress, ContactType contactType)
        {
            IdentifyUserByEmailResponse response = service.IdentifyUserByEmail(userId, emailAddress, GetRoleTypeFromContactType(contactType).Value);
            if(response.RetCode != 100)
            {
                string errMsg = string.Format("Error Identifying User in IdentifyUserByEmail: {0}", emailAddress);
                LogManager.GetLogger("Exception").Error(errMsg);
                throw new Exception(errMsg);
            }
        }

        /// <summary>
        /// Static counterpart of SendInvitationToUserByTorrotoId with the same return-code check.
        /// </summary>
        [Obsolete("please use SendInvitationToUserByTorrotoId")]
        [ExcludeFromCodeCoverage]
        public static void IdentifyUserByTorrotoId(string userId, string torrotoId, ContactType contactType)
        {
            IdentifyUserByMSRBIDResponse response = service.IdentifyUserByMSRBID(userId, torrotoId, GetRoleTypeFromContactType(contactType).Value);
            if (response.RetCode != 100)
            {
                string errMsg = string.Format("Error Identifying User in IdentifyUserByTorrotoId {0}", torrotoId);
                LogManager.GetLogger("Exception").Error(errMsg);
                throw new Exception(errMsg);
            }
        }

        public List<OrgName> GetMultipleOrgNames(List<string> torrotoIds)
        {
            var resultList = new List<OrgName>();
            // Each partition is copied to a list and sent as its own gateway call through the
            // virtual method, so results come back grouped in partition order; an exception from
            // any call discards the results gathered so far.
            foreach (var sublist in torrotoIds.Partition(GatewayPartitionSize))
            {
                resultList.AddRange(GetMultipleOrgNames_ActualCall(sublist.ToList()));
            }

            return resultList;
        }

        /// <summary>
        /// Virtual so a subclass can replace the per-partition gateway call; the base version
        /// converts to an array for the proxy and back to a list.
        /// </summary>
        public virtual List<OrgName> GetMultipleOrgNames_ActualCall(List<string> sublist)
        {
            return service.GetMultipleOrgNames(sublist.ToArray()).ToList();
        }

        public List<OrgConfirmationStatus> GetMultipleOrgConfirmationStatuses(List<string> torrotoIds)
        {
            var resultList = new List<OrgConfirmationStatus>();
            // Same partitioning as GetMultipleOrgNames, with one gateway call per partition.
            foreach (var sublist in torrotoIds.Partition(GatewayPartitionSize))
            {
                resultList.AddRange(GetMultipleOrgConfirmationStatuses_ActualCall(sublist.ToList()));
            }

            return resultList;
        }

        public virtual List<OrgConfirmationStatus> GetMultipleOrgConfirmationStatuses_ActualCall(List<string> sublist)
        {
            return service.GetMultipleOrgConfirmationStatuses(sublist.ToArray()).ToList();
        }

        /// <summary>
        /// Several contact types share a role: underwriter and dissemination both become SMAgent,
        /// indenture becomes Issuer, and fiduciary becomes Obligor. Any other value yields null,
        /// which the invitation methods cannot handle.
        /// </summary>
        private static RoleType? GetRoleTypeFromContactType(ContactType contactType)
        {
            switch (contactType)
            {
                case ContactType.Issuer:
                    return RoleType.Issuer;
                case ContactType.Agent:
                    return RoleType.Agent;
                case ContactType.Dealer:
                    return RoleType.Dealer;
                case ContactType.Obligor:
                    return RoleType.Obligor;
                case ContactType.underwriter:
                    return RoleType.SMAgent;
                case ContactType.indenture:
                    return RoleType.Issuer;
                case ContactType.fiduciary:
                    return RoleType.Obligor;
                case ContactType.dissemination:
                    return RoleType.SMAgent;
                default:
                    return null;
            }
        }

        public List<ContactType> GetOrgRoles(string torrotoId)
        {
            // Wraps the single id in an array because the lookup goes through the gateway's
            // multi-organization call.
            var organizationsFromGateway = service.GetMultipleOrgs(new[] { torrotoId });
            // An unknown id returns an empty role list instead of failing; otherwise only the
            // first organization returned is mapped.
            if (organizationsFromGateway.Length == 0)
            {
                return new List<ContactType>();
            }

            return EmmaTORROTOUserDataMapper.CreateOrganizationRoles(organizationsFromGateway[0]);
        }

        public EmmaTORROTOUserData GetUserData(string userId)
        {
            // The gateway's user record is converted by EmmaTORROTOUserDataMapper, the same mapper
            // that GetPrimaryContact uses.
            User2 user2 = service.GetUserData(userId);
            return EmmaTORROTOUserDataMapper.CreateEmmaTORROTOUserData(user2);
        }

        public EmmaUserOrganization GetOrgData(string torrotoId)
        {
            Organization2 org2 = service.GetOrgData(torrotoId);
            return EmmaTORROTOUserDataMapper.CreateEmmaUserOrganization(org2);
        }

        public EmmaTORROTOUserData GetPrimaryContact(string torrotoId)
        {
            User2 user2 = service.GetPrimaryContact(torrotoId);
            return EmmaTORROTOUserDataMapper.CreateEmmaTORROTOUserData(user2);
        }
        public List<OrgName> GetTorrotoIdByEmail(string emailAddress)
        {
            // Returns the gateway's OrgName entries for the email, converted to a list.
            return service.GetTorrotoIdsByEmail(emailAddress).ToList();
        }

        public List<DealerOrg> DealerSearch(string torrotoId, string dealerName)
        {
            return service.DealerSearch(torrotoId, dealerName).ToList();
        }

        public List<OrgName> IterativeDealerSearch(string dealerName)
        {
            return service.IterativeDealerSearch(dealerName).ToList();
        }

        public List<UserDetail> GetUserEmails(List<string> userIds)
        {
            // Unlike the organization lookups, all user ids are sent in a single call with no
            // partitioning.
            return service.GetUserEmails(userIds.ToArray()).ToList();
        }
    }
}
