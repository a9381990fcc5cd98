/*
 * WCF client that returns KrollRatingDetail items for a CUSIP as a list. The constructor replaces
 * the address of the endpointKRS configuration entry with KrollRatingWSEndpointAddress in every
 * case.
 */
using System.Collections.Generic;
using System.ServiceModel;
using Emma.Config;
using Emma.Contracts;
using SecurityMaster.Contracts.Kroll;

namespace NorroRen.Business.DataAccess.WS
{
    public class KrollRatingWS : ClientBase<IKrollRatingsService>, IKrollRatingWS
    {
        [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
        public KrollRatingWS() : base("endpointKRS")
        {
            Endpoint.Address = new EndpointAddress(Configuration.Instance.Properties["KrollRatingWSEndpointAddress", true]);
        }

        [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
        public List<KrollRatingDetail> GetDetailRatings(string cusip)
        {
            return Channel.GetDetailRatings(cusip);
        }
    }
}
