using NorroRen.Business.DataAccess.DAO;
using NorroRen.Business.DataAccess.MoodysDataProxy;
using NorroRen.BusinessModel.Security;
using NorroRen.BusinessModel.Security.Rating;
using SecurityMaster.Contracts.Moodys;

namespace NorroRen.Business.DataAccess.WS
{
    public interface IMoodysRatingWS
    {
        /// <summary>
        /// Keyed by securityId, not by CUSIP as the Fitch and Kroll clients are.
        /// </summary>
        MoodysDetailRatings GetDetailRatings(string securityId);
    }
}
