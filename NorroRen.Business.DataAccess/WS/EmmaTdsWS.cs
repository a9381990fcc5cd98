/*
 * WCF client that forwards user feedback through IEmmaTdsWebService; exceptions from the call
 * propagate to the caller.
 */
using System.ServiceModel;
using Emma.Config;
using NorroRen.Business.DataAccess.Contracts;
using NorroRen.BusinessModel.Model;

namespace NorroRen.Business.DataAccess.WS
{
    public class EmmaTdsWS : ClientBase<IEmmaTdsWebService>, IEmmaTdsWS
    {
        [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
        public EmmaTdsWS() : base("endpointEmmaTds")
        {
            string endpointAddress = Configuration.Instance.Properties["EmmaTdsWSEndpointAddress"];
            // An empty or null EmmaTdsWSEndpointAddress keeps the address from the endpointEmmaTds
            // configuration entry.
            if (!string.IsNullOrEmpty(endpointAddress))
            {
                Endpoint.Address = new EndpointAddress(endpointAddress);
            }
        }

        [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
        public void SaveUserFeedBack(UserFeedBack userFeedBack)
        {
            Channel.SaveUserFeedBack(userFeedBack);
        }
    }
}
