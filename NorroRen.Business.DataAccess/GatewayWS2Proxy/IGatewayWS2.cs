namespace NorroRen.Business.DataAccess.GatewayWS2Proxy {
    using System.Runtime.Serialization;
    using System;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="RoleType", Namespace="http://schemas.datacontract.org/2004/07/")]
    public enum RoleType : int {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Issuer = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Obligor = 1,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        SMAgent = 2,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Dealer = 3,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Agent = 4,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="https://www.torroto.org/GatewayWS", ConfigurationName="GatewayWS2Proxy.IGatewayWS2")]
    public interface IGatewayWS2 {
        
        [System.ServiceModel.OperationContractAttribute(Action="https://www.torroto.org/GatewayWS/IGatewayWS2/Authenticate", ReplyAction="https://www.torroto.org/GatewayWS/IGatewayWS2/AuthenticateResponse")]
        User2 Authenticate(string userId, string password, string system);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://www.torroto.org/GatewayWS/IGatewayWS2/AuthenticateGuid", ReplyAction="https://www.torroto.org/GatewayWS/IGatewayWS2/AuthenticateGuidResponse")]
        User2 AuthenticateGuid(string guid, string system);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://www.torroto.org/GatewayWS/IGatewayWS2/GetGuid", ReplyAction="https://www.torroto.org/GatewayWS/IGatewayWS2/GetGuidResponse")]
        string GetGuid(string userId);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://www.torroto.org/GatewayWS/IGatewayWS2/GetMultipleOrgs", ReplyAction="https://www.torroto.org/GatewayWS/IGatewayWS2/GetMultipleOrgsResponse")]
        Organization2[] GetMultipleOrgs(string[] torrotoIds);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://www.torroto.org/GatewayWS/IGatewayWS2/GetPrimaryContacts", ReplyAction="https://www.torroto.org/GatewayWS/IGatewayWS2/GetPrimaryContactsResponse")]
        User2[] GetPrimaryContacts(string[] torrotoIds);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://www.torroto.org/GatewayWS/IGatewayWS2/GetOrganizations", ReplyAction="https://www.torroto.org/GatewayWS/IGatewayWS2/GetOrganizationsResponse")]
        GetOrganizationsResponse GetOrganizations(System.Nullable<System.DateTime> startDate, System.Nullable<System.DateTime> endDate);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://www.torroto.org/GatewayWS/IGatewayWS2/GetUsers", ReplyAction="https://www.torroto.org/GatewayWS/IGatewayWS2/GetUsersResponse")]
        GetUsersResponse GetUsers(System.Nullable<System.DateTime> startDate, System.Nullable<System.DateTime> endDate);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://www.torroto.org/GatewayWS/IGatewayWS2/GetUser", ReplyAction="https://www.torroto.org/GatewayWS/IGatewayWS2/GetUserResponse")]
        GetUserResponse GetUser(string userId);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://www.torroto.org/GatewayWS/IGatewayWS2/IdentifyUserByEmail", ReplyAction="https://www.torroto.org/GatewayWS/IGatewayWS2/IdentifyUserByEmailResponse")]
        IdentifyUserByEmailResponse IdentifyUserByEmail(string loginUserID, string emailAddress, RoleType roleType);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://www.torroto.org/GatewayWS/IGatewayWS2/IdentifyUserByMSRBID", ReplyAction="https://www.torroto.org/GatewayWS/IGatewayWS2/IdentifyUserByMSRBIDResponse")]
        IdentifyUserByMSRBIDResponse IdentifyUserByMSRBID(string loginUserID, string TORROTOId, RoleType roleType);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://www.torroto.org/GatewayWS/IGatewayWS2/GetMultipleOrgNames", ReplyAction="https://www.torroto.org/GatewayWS/IGatewayWS2/GetMultipleOrgNamesResponse")]
        OrgName[] GetMultipleOrgNames(string[] torrotoIds);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://www.torroto.org/GatewayWS/IGatewayWS2/GetUserEmails", ReplyAction="https://www.torroto.org/GatewayWS/IGatewayWS2/GetUserEmailsResponse")]
        UserDetail[] GetUserEmails(string[] userIds);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://www.torroto.org/GatewayWS/IGatewayWS2/GetMultipleOrgConfirmationStatuses", ReplyAction="https://www.torroto.org/GatewayWS/IGatewayWS2/GetMultipleOrgConfirmationStatusesResponse" +
            "")]
        OrgConfirmationStatus[] GetMultipleOrgConfirmationStatuses(string[] torrotoIds);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://www.torroto.org/GatewayWS/IGatewayWS2/GetUserData", ReplyAction="https://www.torroto.org/GatewayWS/IGatewayWS2/GetUserDataResponse")]
        User2 GetUserData(string userId);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://www.torroto.org/GatewayWS/IGatewayWS2/GetOrgData", ReplyAction="https://www.torroto.org/GatewayWS/IGatewayWS2/GetOrgDataResponse")]
        Organization2 GetOrgData(string torrotoId);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://www.torroto.org/GatewayWS/IGatewayWS2/GetPrimaryContact", ReplyAction="https://www.torroto.org/GatewayWS/IGatewayWS2/GetPrimaryContactResponse")]
        User2 GetPrimaryContact(string torrotoId);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://www.torroto.org/GatewayWS/IGatewayWS2/GetTorrotoIdsByEmail", ReplyAction="https://www.torroto.org/GatewayWS/IGatewayWS2/GetTorrotoIdsByEmailResponse")]
        OrgName[] GetTorrotoIdsByEmail(string emailAddress);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://www.torroto.org/GatewayWS/IGatewayWS2/GetMergedOrgs", ReplyAction="https://www.torroto.org/GatewayWS/IGatewayWS2/GetMergedOrgsResponse")]
        MergedOrg[] GetMergedOrgs();
        
        [System.ServiceModel.OperationContractAttribute(Action="https://www.torroto.org/GatewayWS/IGatewayWS2/DealerSearch", ReplyAction="https://www.torroto.org/GatewayWS/IGatewayWS2/DealerSearchResponse")]
        DealerOrg[] DealerSearch(string torrotoId, string dealerName);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://www.torroto.org/GatewayWS/IGatewayWS2/IterativeDealerSearch", ReplyAction="https://www.torroto.org/GatewayWS/IGatewayWS2/IterativeDealerSearchResponse")]
        OrgName[] IterativeDealerSearch(string dealerName);
    }
}
