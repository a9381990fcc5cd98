// Stand-in for the outside SecurityMaster.Contracts library (namespace .Kbs): the related-securities
// service contract of the security master and its data contract.
using System.Runtime.Serialization;
using System.ServiceModel;

namespace SecurityMaster.Contracts.Kbs
{
    [DataContract]
    public class RelatedSecurity
    {
    }

    [ServiceContract]
    public interface IEmmaKbsService
    {
        [OperationContract]
        RelatedSecurity[] GetRelatedSecurities(string cusip);
    }
}
