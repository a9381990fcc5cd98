namespace NorroRen.Business.TorrotoIlogWSProxy
{
    [System.ServiceModel.ServiceContract(ConfigurationName = "TorrotoIlogWSProxy.ITorrotoIlogWS")]
    [System.CodeDom.Compiler.GeneratedCode("System.ServiceModel", "4.0.0.0")]
    public interface ITorrotoIlogWS
    {
        [System.ServiceModel.OperationContract(Action = "http://tempuri.org/ITorrotoIlogWS/GetRegistrantData", ReplyAction = "http://tempuri.org/ITorrotoIlogWS/GetRegistrantDataResponse")]
        RegistrantData[] GetRegistrantData();

        [System.ServiceModel.OperationContract(Action = "http://tempuri.org/ITorrotoIlogWS/GetMARegistrantData", ReplyAction = "http://tempuri.org/ITorrotoIlogWS/GetMARegistrantDataResponse")]
        RegistrantData[] GetMARegistrantData();

        [System.ServiceModel.OperationContract(Action = "http://tempuri.org/ITorrotoIlogWS/GetDealerEbsList", ReplyAction = "http://tempuri.org/ITorrotoIlogWS/GetDealerEbsListResponse")]
        DealerEbsInformation[] GetDealerEbsList();

        [System.ServiceModel.OperationContract(Action = "http://tempuri.org/ITorrotoIlogWS/IterativeDealerMASearch", ReplyAction = "http://tempuri.org/ITorrotoIlogWS/IterativeDealerMASearchResponse")]
        OrgName[] IterativeDealerMASearch(string dealerName);

        [System.ServiceModel.OperationContract(Action = "http://tempuri.org/ITorrotoIlogWS/DealerMASearch", ReplyAction = "http://tempuri.org/ITorrotoIlogWS/DealerMASearchResponse")]
        DealerMAOrg[] DealerMASearch(string torrotoId, string dealerName);

        [System.ServiceModel.OperationContract(Action = "http://tempuri.org/ITorrotoIlogWS/GetOrgNameAndRegTypeList", ReplyAction = "http://tempuri.org/ITorrotoIlogWS/GetOrgNameAndRegTypeListResponse")]
        OrgNameAndRegTypes[] GetOrgNameAndRegTypeList(G37ReportParms[] g37ReportParms);
    }
}
