// Stand-in for the outside SecurityMaster.Contracts library (namespace .Kroll): the Kroll ratings
// service contract and its data contract.
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.ServiceModel;

namespace SecurityMaster.Contracts.Kroll
{
    [DataContract]
    public class KrollRatingDetail
    {
        [DataMember] public string Cusip { get; set; }
        [DataMember] public string RatingCategory { get; set; }
        [DataMember] public string Rating { get; set; }
        [DataMember] public DateTime? EffectiveDate { get; set; }
        [DataMember] public string RatingType { get; set; }
        [DataMember] public string Outlook { get; set; }
        [DataMember] public DateTime? OutlookDate { get; set; }
        [DataMember] public string Watch { get; set; }
        [DataMember] public DateTime? WatchDate { get; set; }
        [DataMember] public string WebUrl { get; set; }
        [DataMember] public DateTime? FileDateTime { get; set; }
    }

    [ServiceContract]
    public interface IKrollRatingsService
    {
        [OperationContract]
        List<KrollRatingDetail> GetDetailRatings(string cusip);
    }
}
