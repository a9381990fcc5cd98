namespace NorroRen.Business.DataAccess.GatewayWS2Proxy {
    using System.Runtime.Serialization;
    using System;
    
    
    [System.Runtime.Serialization.DataContractAttribute(Name="User2", Namespace="http://schemas.datacontract.org/2004/07/")]
    public partial class User2 {
        /// <summary>
        /// DataContractSerializer writes and reads members in ordinal alphabetical order of their
        /// names, not in this declaration order. An element that arrives out of that order is
        /// skipped.
        /// </summary>
        [DataMember] public string UserId { get; set; }
        /// <summary>
        /// An array the service leaves out comes back null, not empty.
        /// </summary>
        [DataMember] public string[] Rights { get; set; }
        [DataMember] public string UserFirstName { get; set; }
        [DataMember] public string UserMiddleName { get; set; }
        [DataMember] public string UserLastName { get; set; }
        [DataMember] public string Address1 { get; set; }
        [DataMember] public string Address2 { get; set; }
        [DataMember] public string City { get; set; }
        [DataMember] public string State { get; set; }
        [DataMember] public string Country { get; set; }
        [DataMember] public string ZipCode { get; set; }
        [DataMember] public string PhoneAreaCode { get; set; }
        [DataMember] public string PhonePrefix { get; set; }
        [DataMember] public string PhoneSuffix { get; set; }
        [DataMember] public string PhoneExtension { get; set; }
        [DataMember] public string FaxAreaCode { get; set; }
        [DataMember] public string FaxPrefix { get; set; }
        [DataMember] public string FaxSuffix { get; set; }
        [DataMember] public string EmailAddress { get; set; }
        [DataMember] public string Title { get; set; }
        /// <summary>
        /// The nested organization is null when the service sends none.
        /// </summary>
        [DataMember] public Organization2 Organization { get; set; }
    }
    
    [System.Runtime.Serialization.DataContractAttribute(Name="Organization2", Namespace="http://schemas.datacontract.org/2004/07/")]
    public partial class Organization2 {
        /// <summary>
        /// With no Name on DataMember, the property name is the element name on the wire. Renaming
        /// a property makes its value come back null or default without any error.
        /// </summary>
        [DataMember] public string MSRBID { get; set; }
        [DataMember] public string OrgName { get; set; }
        [DataMember] public string Address1 { get; set; }
        [DataMember] public string City { get; set; }
        [DataMember] public string State { get; set; }
        [DataMember] public string ZipCode { get; set; }
        [DataMember] public string PhoneAreaCode { get; set; }
        [DataMember] public string PhonePrefix { get; set; }
        [DataMember] public string PhoneSuffix { get; set; }
        [DataMember] public string PhoneExtension { get; set; }
        /// <summary>
        /// MergedTorrotoIds and Type come back null, not empty, when the service sends no element.
        /// </summary>
        [DataMember] public string[] MergedTorrotoIds { get; set; }
        [DataMember] public string[] Type { get; set; }
        [DataMember] public OrganizationA2[] Principals { get; set; }
    }
    
    /// <summary>
    /// A principal organization of an Organization2, with the submission type it is assigned for.
    /// </summary>
    [System.Runtime.Serialization.DataContractAttribute(Name="OrganizationA2", Namespace="http://schemas.datacontract.org/2004/07/")]
    public partial class OrganizationA2 {
        /// <summary>
        /// The Name and Namespace of each DataContract must match the service's contract. The class
        /// itself can be renamed, because Name fixes the wire name.
        /// </summary>
        [DataMember] public string SubmType { get; set; }
        [DataMember] public string OrgName { get; set; }
        [DataMember] public string MSRBID { get; set; }
        [DataMember] public string[] MergedTorrotoIds { get; set; }
    }
    
    [System.Runtime.Serialization.DataContractAttribute(Name="OrgName", Namespace="http://schemas.datacontract.org/2004/07/")]
    public partial class OrgName {
        [DataMember] public string TorrotoId { get; set; }
        [DataMember] public string OrganizationName { get; set; }
    }
    
    [System.Runtime.Serialization.DataContractAttribute(Name="OrgConfirmationStatus", Namespace="http://schemas.datacontract.org/2004/07/")]
    public partial class OrgConfirmationStatus {
        [DataMember] public string TorrotoId { get; set; }
        /// <summary>
        /// A missing element leaves false, the same as an unconfirmed organization.
        /// </summary>
        [DataMember] public bool ConfirmationStatus { get; set; }
    }
    
    [System.Runtime.Serialization.DataContractAttribute(Name="UserDetail", Namespace="http://schemas.datacontract.org/2004/07/")]
    public partial class UserDetail {
    }
    
    [System.Runtime.Serialization.DataContractAttribute(Name="DealerOrg", Namespace="http://schemas.datacontract.org/2004/07/")]
    public partial class DealerOrg {
    }
    
    [System.Runtime.Serialization.DataContractAttribute(Name="MergedOrg", Namespace="http://schemas.datacontract.org/2004/07/")]
    public partial class MergedOrg {
    }
    
    [System.Runtime.Serialization.DataContractAttribute(Name="GetOrganizationsResponse", Namespace="http://schemas.datacontract.org/2004/07/")]
    public partial class GetOrganizationsResponse {
    }
    
    [System.Runtime.Serialization.DataContractAttribute(Name="GetUsersResponse", Namespace="http://schemas.datacontract.org/2004/07/")]
    public partial class GetUsersResponse {
    }
    
    [System.Runtime.Serialization.DataContractAttribute(Name="GetUserResponse", Namespace="http://schemas.datacontract.org/2004/07/")]
    public partial class GetUserResponse {
    }
    
    [System.Runtime.Serialization.DataContractAttribute(Name="IdentifyUserByEmailResponse", Namespace="http://schemas.datacontract.org/2004/07/")]
    public partial class IdentifyUserByEmailResponse {
        /// <summary>
        /// An int RetCode reads 0 when the element is absent, so an absent code and a 0 code look
        /// the same.
        /// </summary>
        [DataMember] public int RetCode { get; set; }
    }
    
    [System.Runtime.Serialization.DataContractAttribute(Name="IdentifyUserByMSRBIDResponse", Namespace="http://schemas.datacontract.org/2004/07/")]
    public partial class IdentifyUserByMSRBIDResponse {
        [DataMember] public int RetCode { get; set; }
    }
}
