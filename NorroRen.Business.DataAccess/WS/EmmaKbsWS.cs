/*
 * WCF client that asks IEmmaKbsService for securities related to a CUSIP. The endpoint address is
 * always taken from the EmmaKbsClientWS configuration value.
 */
using System;
using System.ServiceModel;
using Emma.Config;
using Emma.Contracts;
using log4net;
using SecurityMaster.Contracts.Kbs;

namespace NorroRen.Business.DataAccess.WS
{
    public class EmmaKbsWS : ClientBase<IEmmaKbsService>, IEmmaKbsWS
    {
        [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
        public EmmaKbsWS() : base("endpointEKbs") 
        {
            Endpoint.Address = new EndpointAddress(Configuration.Instance.Properties["EmmaKbsClientWS", true]);
        }

        [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
        public RelatedSecurity[] GetRelatedCusips(String cusip)
        {
            
            try
            {
                return Channel.GetRelatedSecurities(cusip);
            }
            catch(Exception e)
            {
                // Any failure is logged under the Exception logger and turned into an empty array,
                // so callers cannot tell a failed call from a CUSIP with no related securities.
                LogManager.GetLogger("Exception").Error("EmmaKbsWS.GetRelatedCusips", e);
                LogManager.GetLogger("Exception").Error("EmmaKbsWS.GetRelatedCusips: returning 0 rows.");
                return new RelatedSecurity[0];
            }
        }

    }
}
