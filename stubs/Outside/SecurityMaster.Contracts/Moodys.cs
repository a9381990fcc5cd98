// Stand-in for the outside SecurityMaster.Contracts library (namespace .Moodys): the Moody's ratings
// service contract and its data contracts.
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.ServiceModel;

namespace SecurityMaster.Contracts.Moodys
{
    [DataContract]
    public class MoodysDetailRatings
    {
        [DataMember] public List<MoodysDetailRating> DetailRatings { get; set; }
        [DataMember] public List<MoodysOrg> Orgs { get; set; }
    }

    [DataContract]
    public class MoodysDetailRating
    {
        [DataMember] public string SecurityId { get; set; }
        [DataMember] public string RatingCategory { get; set; }
        [DataMember] public string RatingType { get; set; }
        [DataMember] public string Rating { get; set; }
        [DataMember] public DateTime? RatingEffectiveDate { get; set; }
        [DataMember] public string WatchStatus { get; set; }
        [DataMember] public DateTime? WatchStatusEffectiveDate { get; set; }
        [DataMember] public DateTime? FileDateTime { get; set; }
    }

    [DataContract]
    public class MoodysOrg
    {
        [DataMember] public string OrgId { get; set; }
        [DataMember] public string OrgRole { get; set; }
    }

    [ServiceContract]
    public interface IMoodysRatingsService
    {
        [OperationContract]
        MoodysDetailRatings GetDetailRatings(string securityId);
    }
}
