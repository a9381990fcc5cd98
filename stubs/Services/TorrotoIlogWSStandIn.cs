// Stand-in for the registrant look-up service (the project's contract TorrotoIlogWSProxy.ITorrotoIlogWS),
// the server TorrotoIlogWSDAO reaches through TorrotoIlogWSClient: answers from what the caller put in,
// records what clients sent.
using NorroRen.Business.DataAccess.TorrotoIlogWSProxy;

namespace StandIns.Services
{
    public class TorrotoIlogWSStandIn : StandInService, ITorrotoIlogWS
    {
        public RegistrantData[] GetRegistrantData() { return Reply<RegistrantData[]>(nameof(GetRegistrantData)); }
        public RegistrantData[] GetMARegistrantData() { return Reply<RegistrantData[]>(nameof(GetMARegistrantData)); }
        public DealerEbsInformation[] GetDealerEbsList() { return Reply<DealerEbsInformation[]>(nameof(GetDealerEbsList)); }
        public OrgName[] IterativeDealerMASearch(string dealerName) { return Reply<OrgName[]>(nameof(IterativeDealerMASearch), dealerName); }
        public DealerMAOrg[] DealerMASearch(string torrotoId, string dealerName) { return Reply<DealerMAOrg[]>(nameof(DealerMASearch), torrotoId, dealerName); }
        public OrgNameAndRegTypes[] GetOrgNameAndRegTypeList(G37ReportParms[] g37ReportParms) { return Reply<OrgNameAndRegTypes[]>(nameof(GetOrgNameAndRegTypeList), (object)g37ReportParms); }
        public EbsContact[] GetEbsContacts(string ebsList) { return Reply<EbsContact[]>(nameof(GetEbsContacts), ebsList); }
        public string[] GetMergedTorrotoIds(string parentTorrotoId) { return Reply<string[]>(nameof(GetMergedTorrotoIds), parentTorrotoId); }
    }
}
