namespace NorroRen.Business.DataAccess.TorrotoIlogWSProxy {
    using System.Runtime.Serialization;
    using System;
    
    
    [System.Runtime.Serialization.DataContractAttribute(Name="RegistrantData", Namespace="http://schemas.datacontract.org/2004/07/")]
    public partial class RegistrantData {
    }
    
    [System.Runtime.Serialization.DataContractAttribute(Name="DealerEbsInformation", Namespace="http://schemas.datacontract.org/2004/07/")]
    public partial class DealerEbsInformation {
    }
    
    [System.Runtime.Serialization.DataContractAttribute(Name="OrgName", Namespace="http://schemas.datacontract.org/2004/07/")]
    public partial class OrgName {
        /// <summary>
        /// This has the same contract name and members as GatewayWS2Proxy.OrgName, but it is a
        /// distinct CLR type. Values must be copied field by field to pass from one client to the
        /// other.
        /// </summary>
        [DataMember] public string TorrotoId { get; set; }
        [DataMember] public string OrganizationName { get; set; }
    }
    
    [System.Runtime.Serialization.DataContractAttribute(Name="DealerMAOrg", Namespace="http://schemas.datacontract.org/2004/07/")]
    public partial class DealerMAOrg {
        /// <summary>
        /// Unlike OrgName, the organization's name here is in Name.
        /// </summary>
        [DataMember] public string TorrotoId { get; set; }
        [DataMember] public string Name { get; set; }
    }
    
    [System.Runtime.Serialization.DataContractAttribute(Name="OrgNameAndRegTypes", Namespace="http://schemas.datacontract.org/2004/07/")]
    public partial class OrgNameAndRegTypes {
    }
    
    [System.Runtime.Serialization.DataContractAttribute(Name="G37ReportParms", Namespace="http://schemas.datacontract.org/2004/07/")]
    public partial class G37ReportParms {
    }
    
    [System.Runtime.Serialization.DataContractAttribute(Name="EbsContact", Namespace="http://schemas.datacontract.org/2004/07/")]
    public partial class EbsContact {
    }
}
