/*
 * WCF client for SnpDetailRating items of a security id, with the endpoint address always set from
 * SnpRatingWSEndpointAddress.
 */
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using Emma.Config;
using Emma.Contracts;
using SecurityMaster.Contracts.Snp;

namespace NorroRen.Business.DataAccess.WS
{
    public class SnpRatingWS : ClientBase<ISnpRatingsService>, ISnpRatingWS
    {
        [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
        public SnpRatingWS() : base("endpointSnp")
        {
            Endpoint.Address = new EndpointAddress(Configuration.Instance.Properties["SnpRatingWSEndpointAddress", true]);
        }

        [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
        public List<SnpDetailRating> GetDetailRatings(string securityId)
        {
            // ToList copies the service result into a List; a null result would throw
            // ArgumentNullException here.
            return Channel.GetDetailRatings(securityId).ToList();
        }
    }
}
