/*
 * WCF service contract with one operation that sends a UserFeedBack object to the remote service.
 */
using System.ServiceModel;
using NorroRen.BusinessModel.Model;

namespace NorroRen.Business.DataAccess.Contracts
{
    [ServiceContract]
    public interface IEmmaTdsWebService
    {
        [OperationContract]
        void SaveUserFeedBack(UserFeedBack userFeedBack);
    }
}
