/*
 * WCF client that fetches MoodysDetailRatings for a security id. The constructor replaces the
 * address of the endpointMoodys configuration entry with MoodysRatingWSEndpointAddress every time,
 * and call failures propagate to the caller.
 */
using System.ServiceModel;
using Emma.Config;
using Emma.Contracts;
using SecurityMaster.Contracts.Moodys;

namespace NorroRen.Business.DataAccess.WS
{
    public class MoodysRatingWS : ClientBase<IMoodysRatingsService>, IMoodysRatingWS
    {
        [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
        public MoodysRatingWS() : base("endpointMoodys")
        {
            Endpoint.Address = new EndpointAddress(
                Configuration.Instance.Properties["MoodysRatingWSEndpointAddress", true]);
        }

        [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
        public MoodysDetailRatings GetDetailRatings(string securityId)
        {
            return Channel.GetDetailRatings(securityId);
        }
    }
}
