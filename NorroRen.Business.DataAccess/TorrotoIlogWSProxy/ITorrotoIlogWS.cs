namespace NorroRen.Business.DataAccess.TorrotoIlogWSProxy {
    using System;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="TorrotoIlogWSProxy.ITorrotoIlogWS")]
    public interface ITorrotoIlogWS {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ITorrotoIlogWS/GetRegistrantData", ReplyAction="http://tempuri.org/ITorrotoIlogWS/GetRegistrantDataResponse")]
        RegistrantData[] GetRegistrantData();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ITorrotoIlogWS/GetMARegistrantData", ReplyAction="http://tempuri.org/ITorrotoIlogWS/GetMARegistrantDataResponse")]
        RegistrantData[] GetMARegistrantData();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ITorrotoIlogWS/GetDealerEbsList", ReplyAction="http://tempuri.org/ITorrotoIlogWS/GetDealerEbsListResponse")]
        DealerEbsInformation[] GetDealerEbsList();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ITorrotoIlogWS/IterativeDealerMASearch", ReplyAction="http://tempuri.org/ITorrotoIlogWS/IterativeDealerMASearchResponse")]
        OrgName[] IterativeDealerMASearch(string dealerName);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ITorrotoIlogWS/DealerMASearch", ReplyAction="http://tempuri.org/ITorrotoIlogWS/DealerMASearchResponse")]
        DealerMAOrg[] DealerMASearch(string torrotoId, string dealerName);

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ITorrotoIlogWS/GetOrgNameAndRegTypeList", ReplyAction="http://tempuri.org/ITorrotoIlogWS/GetOrgNameAndRegTypeListResponse")]
        OrgNameAndRegTypes[] GetOrgNameAndRegTypeList(G37ReportParms[] g37ReportParms);

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ITorrotoIlogWS/GetEbsContacts", ReplyAction="http://tempuri.org/ITorrotoIlogWS/GetEbsContactsResponse")]
        EbsContact[] GetEbsContacts(string ebsList);

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ITorrotoIlogWS/GetMergedTorrotoIds", ReplyAction="http://tempuri.org/ITorrotoIlogWS/GetMergedTorrotoIdsResponse")]
        string[] GetMergedTorrotoIds(string parentTorrotoId);
    }
}
