// Stand-in for the outside SecurityMaster.Contracts library (namespace .Snp): the S&P ratings
// service contract and its data contract.
using System;
using System.Runtime.Serialization;
using System.ServiceModel;

namespace SecurityMaster.Contracts.Snp
{
    [DataContract]
    public class SnpDetailRating
    {
        [DataMember] public decimal? RatingTypeId { get; set; }
        [DataMember] public string MatOutlook { get; set; }
        [DataMember] public DateTime? OutlookDate { get; set; }
        [DataMember] public string MatCreditWatch { get; set; }
        [DataMember] public DateTime? CreditWatchDate { get; set; }
        [DataMember] public DateTime? LastUpdateDate { get; set; }
        [DataMember] public string Rating { get; set; }
        [DataMember] public DateTime? RatingDate { get; set; }
    }

    [ServiceContract]
    public interface ISnpRatingsService
    {
        [OperationContract]
        SnpDetailRating[] GetDetailRatings(string securityId);
    }
}
