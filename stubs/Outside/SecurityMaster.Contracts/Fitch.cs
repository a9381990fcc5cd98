// Stand-in for the outside SecurityMaster.Contracts library (namespace .Fitch): the Fitch ratings
// service contract and its data contract.
using System;
using System.Runtime.Serialization;
using System.ServiceModel;

namespace SecurityMaster.Contracts.Fitch
{
    [DataContract]
    public class FitchRatingDetail
    {
        [DataMember] public bool DataPresent { get; set; }
        [DataMember] public string IssueDistressedRecoveryRating { get; set; }
        [DataMember] public string IssueRecoveryRating { get; set; }
        [DataMember] public string LongTermIssueRating { get; set; }
        [DataMember] public string LongTermIssueRatingAlertCD { get; set; }
        [DataMember] public DateTime? LongTermIssueRatingEffectiveDate { get; set; }
        [DataMember] public DateTime? ReportDateTime { get; set; }
        [DataMember] public string ShortTermIssueRating { get; set; }
        [DataMember] public string ShortTermIssueRatingAlertCD { get; set; }
        [DataMember] public DateTime? ShortTermIssueRatingEffectiveDate { get; set; }
        [DataMember] public string UnenhancedLongTermIssueRating { get; set; }
        [DataMember] public string UnenhancedLongTermIssueRatingAlertCD { get; set; }
        [DataMember] public DateTime? UnenhancedLongTermIssueRatingEffectiveDate { get; set; }
        [DataMember] public string UnenhancedShortTermIssueRating { get; set; }
        [DataMember] public string UnenhancedShortTermIssueRatingAlertCD { get; set; }
        [DataMember] public DateTime? UnenhancedShortTermIssueRatingEffectiveDate { get; set; }
        [DataMember] public DateTime? UpdateDate { get; set; }
    }

    [ServiceContract]
    public interface IFitchRatingsService
    {
        [OperationContract]
        FitchRatingDetail GetDetailRatings(string cusip);
    }
}
