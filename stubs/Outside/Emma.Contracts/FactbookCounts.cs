// Stand-in for the outside Emma.Contracts library: the count rows of the statistics factbook.
using System;
using System.Runtime.Serialization;

namespace Emma.Contracts
{
    [DataContract]
    public class PmIssueCount
    {
        [DataMember] public DateTime? BeginDate { get; set; }
        [DataMember] public DateTime? EndDate { get; set; }
        [DataMember] public int Count { get; set; }
    }

    [DataContract]
    public class CdEventCount
    {
        [DataMember] public string DisclosureType { get; set; }
        [DataMember] public string DisclosureCategory { get; set; }
        [DataMember] public DateTime? BeginDate { get; set; }
        [DataMember] public DateTime? EndDate { get; set; }
        [DataMember] public int Count { get; set; }
    }

    [DataContract]
    public class CdEventStateCount
    {
        [DataMember] public string State { get; set; }
        [DataMember] public DateTime? BeginDate { get; set; }
        [DataMember] public DateTime? EndDate { get; set; }
        [DataMember] public int Count { get; set; }
    }
}
