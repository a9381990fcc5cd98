/*
 * Contract returning one MoodysDetailRatings object, keyed by a security id rather than a CUSIP.
 */
using NorroRen.Business.DataAccess.DAO;
using SecurityMaster.Contracts.Moodys;

namespace NorroRen.Business.DataAccess.WS
{
    public interface IMoodysRatingWS
    {
        MoodysDetailRatings GetDetailRatings(string securityId);
    }
}
