namespace NorroRen.Business.DataAccess.TorrotoIlogWSProxy {
    
    
    /// <summary>
    /// The client of ITorrotoIlogWS; its endpoint comes from the "TorrotoIlogWSProxy.ITorrotoIlogWS"
    /// entry of the configuration. Each operation is a call on the channel.
    /// </summary>
    public partial class TorrotoIlogWSClient : System.ServiceModel.ClientBase<ITorrotoIlogWS>, ITorrotoIlogWS {
        
        /// <summary>
        /// The endpoint comes from configuration as for GatewayWS2Client. A faulted client must be
        /// aborted and recreated.
        /// </summary>
        public TorrotoIlogWSClient() {
        }
        
        public RegistrantData[] GetRegistrantData() {
            return base.Channel.GetRegistrantData();
        }
        
        public RegistrantData[] GetMARegistrantData() {
            return base.Channel.GetMARegistrantData();
        }
        
        public DealerEbsInformation[] GetDealerEbsList() {
            return base.Channel.GetDealerEbsList();
        }
        
        public OrgName[] IterativeDealerMASearch(string dealerName) {
            return base.Channel.IterativeDealerMASearch(dealerName);
        }
        
        public DealerMAOrg[] DealerMASearch(string torrotoId, string dealerName) {
            return base.Channel.DealerMASearch(torrotoId, dealerName);
        }
        
        public OrgNameAndRegTypes[] GetOrgNameAndRegTypeList(G37ReportParms[] g37ReportParms) {
            return base.Channel.GetOrgNameAndRegTypeList(g37ReportParms);
        }
        
        public EbsContact[] GetEbsContacts(string ebsList) {
            return base.Channel.GetEbsContacts(ebsList);
        }
        
        /// <summary>
        /// An array reply the service leaves out comes back null, not empty.
        /// </summary>
        public string[] GetMergedTorrotoIds(string parentTorrotoId) {
            return base.Channel.GetMergedTorrotoIds(parentTorrotoId);
        }
    }
}
