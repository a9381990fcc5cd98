/*
 * Contract returning a single FitchRatingDetail object for the given CUSIP string.
 */
using SecurityMaster.Contracts.Fitch;
using NorroRen.Business.DataAccess.DAO;

namespace NorroRen.Business.DataAccess.WS
{
    public interface IFitchRatingWS
    {
        FitchRatingDetail GetDetailRatings(string cusip);
    }
}
