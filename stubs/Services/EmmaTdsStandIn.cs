// Stand-in for the feedback service (the project's contract IEmmaTdsWebService), the server EmmaTdsWS
// calls: records the feedback clients sent.
using NorroRen.Business.DataAccess.Contracts;
using NorroRen.BusinessModel.Model;

namespace StandIns.Services
{
    public class EmmaTdsStandIn : StandInService, IEmmaTdsWebService
    {
        public void SaveUserFeedBack(UserFeedBack userFeedBack) { Take(nameof(SaveUserFeedBack), userFeedBack); }
    }
}
