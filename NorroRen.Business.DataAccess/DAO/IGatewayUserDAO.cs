/*
 * Declares organization and user lookups: names, confirmation statuses and roles by torroto id,
 * user and organization data, primary contact, ids by email, dealer searches and user emails. Two
 * methods send an invitation with a ContactType to a user, addressed either by email or by torroto
 * id.
 */
using NorroRen.Business.DataAccess.GatewayWS2Proxy;
using NorroRen.BusinessModel.Model;
using System;
using System.Collections.Generic;

namespace NorroRen.Business.DataAccess.DAO
{
    public interface IGatewayUserDAO
    {
        List<OrgName> GetMultipleOrgNames(List<string> torrotoIds);
        List<OrgConfirmationStatus> GetMultipleOrgConfirmationStatuses(List<string> torrotoIds);
        List<ContactType> GetOrgRoles(string torrotoId);

        EmmaTORROTOUserData GetUserData(string userId);
        EmmaUserOrganization GetOrgData(string torrotoId);

        EmmaTORROTOUserData GetPrimaryContact(string torrotoId);

        /// <summary>
        /// Returns a list, so one email address may map to several organizations.
        /// </summary>
        List<OrgName> GetTorrotoIdByEmail(string emailAddress);

        List<DealerOrg> DealerSearch(string torrotoId, string dealerName);
        List<OrgName> IterativeDealerSearch(String dealerName);

        List<UserDetail> GetUserEmails(List<string> userIds);
        void SendInvitationToUserByEmailAddress(string userId, string emailAddress, ContactType contactType);
        void SendInvitationToUserByTorrotoId(string userId, string torrotoId, ContactType contactType);
    }
}
