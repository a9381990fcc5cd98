/*
 * Contract that sends one UserFeedBack object to be saved and returns nothing.
 */
using NorroRen.BusinessModel.Model;

namespace NorroRen.Business.DataAccess.WS
{
    public interface IEmmaTdsWS
    {
        void SaveUserFeedBack(UserFeedBack userFeedBack);
    }
}
