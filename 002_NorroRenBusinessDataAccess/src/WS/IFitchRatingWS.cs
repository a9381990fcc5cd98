using NorroRen.BusinessModel.Security.Rating;
using NorroRen.BusinessModel.Security;
using SecurityMaster.Contracts.Fitch;
using Emma.Common.Collections;
using NorroRen.Business.BusinessObject;
using NorroRen.Business.DataAccess.FitchRatingWSProxy;
using NorroRen.Business.DataAccess.DAO;

namespace NorroRen.Business.DataAccess.WS
{
    /// <summary>
    /// Returns a single detail object for the CUSIP, while the Kroll and S&amp;P clients return
    /// lists.
    /// </summary>
    public interface IFitchRatingWS
    {
        FitchRatingDetail GetDetailRatings(string cusip);
    }
}
