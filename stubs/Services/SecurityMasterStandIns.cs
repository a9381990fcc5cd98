// Stand-ins for the security master's WCF services (SecurityMaster.Contracts: Kbs IEmmaKbsService,
// Fitch IFitchRatingsService, Kroll IKrollRatingsService, Moodys IMoodysRatingsService, Snp
// ISnpRatingsService), the servers EmmaKbsWS and the four rating clients call: each answers what the
// caller put in and records the security id sent.
using System.Collections.Generic;
using SecurityMaster.Contracts.Fitch;
using SecurityMaster.Contracts.Kbs;
using SecurityMaster.Contracts.Kroll;
using SecurityMaster.Contracts.Moodys;
using SecurityMaster.Contracts.Snp;

namespace StandIns.Services
{
    public class EmmaKbsStandIn : StandInService, IEmmaKbsService
    {
        public RelatedSecurity[] GetRelatedSecurities(string cusip) { return Reply<RelatedSecurity[]>(nameof(GetRelatedSecurities), cusip); }
    }

    public class FitchRatingsStandIn : StandInService, IFitchRatingsService
    {
        public FitchRatingDetail GetDetailRatings(string cusip) { return Reply<FitchRatingDetail>(nameof(GetDetailRatings), cusip); }
    }

    public class KrollRatingsStandIn : StandInService, IKrollRatingsService
    {
        public List<KrollRatingDetail> GetDetailRatings(string cusip) { return Reply<List<KrollRatingDetail>>(nameof(GetDetailRatings), cusip); }
    }

    public class MoodysRatingsStandIn : StandInService, IMoodysRatingsService
    {
        public MoodysDetailRatings GetDetailRatings(string securityId) { return Reply<MoodysDetailRatings>(nameof(GetDetailRatings), securityId); }
    }

    public class SnpRatingsStandIn : StandInService, ISnpRatingsService
    {
        public SnpDetailRating[] GetDetailRatings(string securityId) { return Reply<SnpDetailRating[]>(nameof(GetDetailRatings), securityId); }
    }
}
