// Stand-in for the registry gateway service (the project's contract GatewayWS2Proxy.IGatewayWS2), the
// server GatewayUserDAO and ILogWSDAO reach through GatewayWS2Client: answers from what the caller put
// in, records what clients sent.
using System;
using NorroRen.Business.DataAccess.GatewayWS2Proxy;

namespace StandIns.Services
{
    public class GatewayWS2StandIn : StandInService, IGatewayWS2
    {
        public User2 Authenticate(string userId, string password, string system) { return Reply<User2>(nameof(Authenticate), userId, password, system); }
        public User2 AuthenticateGuid(string guid, string system) { return Reply<User2>(nameof(AuthenticateGuid), guid, system); }
        public string GetGuid(string userId) { return Reply<string>(nameof(GetGuid), userId); }
        public Organization2[] GetMultipleOrgs(string[] torrotoIds) { return Reply<Organization2[]>(nameof(GetMultipleOrgs), (object)torrotoIds); }
        public User2[] GetPrimaryContacts(string[] torrotoIds) { return Reply<User2[]>(nameof(GetPrimaryContacts), (object)torrotoIds); }
        public GetOrganizationsResponse GetOrganizations(DateTime? startDate, DateTime? endDate) { return Reply<GetOrganizationsResponse>(nameof(GetOrganizations), startDate, endDate); }
        public GetUsersResponse GetUsers(DateTime? startDate, DateTime? endDate) { return Reply<GetUsersResponse>(nameof(GetUsers), startDate, endDate); }
        public GetUserResponse GetUser(string userId) { return Reply<GetUserResponse>(nameof(GetUser), userId); }
        public IdentifyUserByEmailResponse IdentifyUserByEmail(string loginUserID, string emailAddress, RoleType roleType) { return Reply<IdentifyUserByEmailResponse>(nameof(IdentifyUserByEmail), loginUserID, emailAddress, roleType); }
        public IdentifyUserByMSRBIDResponse IdentifyUserByMSRBID(string loginUserID, string TORROTOId, RoleType roleType) { return Reply<IdentifyUserByMSRBIDResponse>(nameof(IdentifyUserByMSRBID), loginUserID, TORROTOId, roleType); }
        public OrgName[] GetMultipleOrgNames(string[] torrotoIds) { return Reply<OrgName[]>(nameof(GetMultipleOrgNames), (object)torrotoIds); }
        public UserDetail[] GetUserEmails(string[] userIds) { return Reply<UserDetail[]>(nameof(GetUserEmails), (object)userIds); }
        public OrgConfirmationStatus[] GetMultipleOrgConfirmationStatuses(string[] torrotoIds) { return Reply<OrgConfirmationStatus[]>(nameof(GetMultipleOrgConfirmationStatuses), (object)torrotoIds); }
        public User2 GetUserData(string userId) { return Reply<User2>(nameof(GetUserData), userId); }
        public Organization2 GetOrgData(string torrotoId) { return Reply<Organization2>(nameof(GetOrgData), torrotoId); }
        public User2 GetPrimaryContact(string torrotoId) { return Reply<User2>(nameof(GetPrimaryContact), torrotoId); }
        public OrgName[] GetTorrotoIdsByEmail(string emailAddress) { return Reply<OrgName[]>(nameof(GetTorrotoIdsByEmail), emailAddress); }
        public MergedOrg[] GetMergedOrgs() { return Reply<MergedOrg[]>(nameof(GetMergedOrgs)); }
        public DealerOrg[] DealerSearch(string torrotoId, string dealerName) { return Reply<DealerOrg[]>(nameof(DealerSearch), torrotoId, dealerName); }
        public OrgName[] IterativeDealerSearch(string dealerName) { return Reply<OrgName[]>(nameof(IterativeDealerSearch), dealerName); }
    }
}
