namespace NorroRen.Business.DataAccess.GatewayWS2Proxy {
    
    
    /// <summary>
    /// The client of IGatewayWS2; its endpoint comes from the "GatewayWS2Proxy.IGatewayWS2" entry of
    /// the configuration. Each operation is a call on the channel.
    /// </summary>
    public partial class GatewayWS2Client : System.ServiceModel.ClientBase<IGatewayWS2>, IGatewayWS2 {
        
        /// <summary>
        /// ClientBase's default constructor throws InvalidOperationException when the configuration
        /// has no endpoint, or more than one, for IGatewayWS2. Dispose calls Close, which throws on
        /// a faulted client, so call Abort in that case.
        /// </summary>
        public GatewayWS2Client() {
        }
        
        /// <summary>
        /// The first call opens the channel. After a communication fault the client is Faulted and
        /// every later call throws, so a new client must be made.
        /// </summary>
        public User2 Authenticate(string userId, string password, string system) {
            return base.Channel.Authenticate(userId, password, system);
        }
        
        public User2 AuthenticateGuid(string guid, string system) {
            return base.Channel.AuthenticateGuid(guid, system);
        }
        
        public string GetGuid(string userId) {
            return base.Channel.GetGuid(userId);
        }
        
        /// <summary>
        /// Arrays are sent as given, with no null or empty check here.
        /// </summary>
        public Organization2[] GetMultipleOrgs(string[] torrotoIds) {
            return base.Channel.GetMultipleOrgs(torrotoIds);
        }
        
        public User2[] GetPrimaryContacts(string[] torrotoIds) {
            return base.Channel.GetPrimaryContacts(torrotoIds);
        }
        
        /// <summary>
        /// A null date goes as a nil element. A DateTime of Local kind is written with its offset,
        /// while an Unspecified one has none.
        /// </summary>
        public GetOrganizationsResponse GetOrganizations(System.Nullable<System.DateTime> startDate, System.Nullable<System.DateTime> endDate) {
            return base.Channel.GetOrganizations(startDate, endDate);
        }
        
        public GetUsersResponse GetUsers(System.Nullable<System.DateTime> startDate, System.Nullable<System.DateTime> endDate) {
            return base.Channel.GetUsers(startDate, endDate);
        }
        
        public GetUserResponse GetUser(string userId) {
            return base.Channel.GetUser(userId);
        }
        
        public IdentifyUserByEmailResponse IdentifyUserByEmail(string loginUserID, string emailAddress, RoleType roleType) {
            return base.Channel.IdentifyUserByEmail(loginUserID, emailAddress, roleType);
        }
        
        public IdentifyUserByMSRBIDResponse IdentifyUserByMSRBID(string loginUserID, string TORROTOId, RoleType roleType) {
            return base.Channel.IdentifyUserByMSRBID(loginUserID, TORROTOId, roleType);
        }
        
        public OrgName[] GetMultipleOrgNames(string[] torrotoIds) {
            return base.Channel.GetMultipleOrgNames(torrotoIds);
        }
        
        public UserDetail[] GetUserEmails(string[] userIds) {
            return base.Channel.GetUserEmails(userIds);
        }
        
        public OrgConfirmationStatus[] GetMultipleOrgConfirmationStatuses(string[] torrotoIds) {
            return base.Channel.GetMultipleOrgConfirmationStatuses(torrotoIds);
        }
        
        public User2 GetUserData(string userId) {
            return base.Channel.GetUserData(userId);
        }
        
        public Organization2 GetOrgData(string torrotoId) {
            return base.Channel.GetOrgData(torrotoId);
        }
        
        public User2 GetPrimaryContact(string torrotoId) {
            return base.Channel.GetPrimaryContact(torrotoId);
        }
        
        public OrgName[] GetTorrotoIdsByEmail(string emailAddress) {
            return base.Channel.GetTorrotoIdsByEmail(emailAddress);
        }
        
        public MergedOrg[] GetMergedOrgs() {
            return base.Channel.GetMergedOrgs();
        }
        
        public DealerOrg[] DealerSearch(string torrotoId, string dealerName) {
            return base.Channel.DealerSearch(torrotoId, dealerName);
        }
        
        public OrgName[] IterativeDealerSearch(string dealerName) {
            return base.Channel.IterativeDealerSearch(dealerName);
        }
    }
}
