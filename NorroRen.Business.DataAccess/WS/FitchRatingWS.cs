/*
 * WCF client that returns a single FitchRatingDetail object for a CUSIP. The endpoint address is
 * always replaced from FitchRatingWSEndpointAddress, which is read with the indexer's extra true
 * argument.
 */
using System.ServiceModel;
using Emma.Config;
using Emma.Contracts;
using SecurityMaster.Contracts.Fitch;

namespace NorroRen.Business.DataAccess.WS
{
    public class FitchRatingWS : ClientBase<IFitchRatingsService>, IFitchRatingWS
    {
        [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
        public FitchRatingWS() : base("endpointFRS")
        {
            Endpoint.Address = new EndpointAddress(Configuration.Instance.Properties["FitchRatingWSEndpointAddress", true]);
        }

        [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
        public FitchRatingDetail GetDetailRatings(string cusip)
        {
            return Channel.GetDetailRatings(cusip);
        }
    }
}
