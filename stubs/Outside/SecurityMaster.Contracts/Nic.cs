// Stand-in for the outside SecurityMaster.Contracts library (namespace .Nic): the new-issue calendar's
// series and the response that groups them.
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace SecurityMaster.Contracts.Nic
{
    [DataContract]
    public class CalendarSeries
    {
        [DataMember] public string IssuerDescription { get; set; }
        [DataMember] public string IssuerName { get; set; }
        [DataMember] public DateTime? TimeOfSale { get; set; }
        [DataMember] public string State { get; set; }
        [DataMember] public decimal? TotalAmountInDollars { get; set; }
        [DataMember] public DateTime? FirstMaturityDate { get; set; }
        [DataMember] public DateTime? FinalMaturityDate { get; set; }
        [DataMember] public DateTime? DatedDate { get; set; }
        [DataMember] public string IssueId { get; set; }
        [DataMember] public string FinalScale { get; set; }
        [DataMember] public string OfferingType { get; set; }
        [DataMember] public string IssueStatusType { get; set; }
        [DataMember] public List<string> Cusip9s { get; set; }
        [DataMember] public string SeriesId { get; set; }
        [DataMember] public bool HasMultipleSeries { get; set; }
        [DataMember] public string TaxStatus { get; set; }
        [DataMember] public List<string> LeadManagers { get; set; }
        [DataMember] public string IssueKeyNumber { get; set; }
        [DataMember] public List<string> FinancialAdvisors { get; set; }
        [DataMember] public string BankQualified { get; set; }
        [DataMember] public string Security { get; set; }
        [DataMember] public string CouponFrequency { get; set; }
        [DataMember] public string SourceOfRepayment { get; set; }
        [DataMember] public string DealType { get; set; }
        [DataMember] public string CouponType { get; set; }
        [DataMember] public string Call { get; set; }
        [DataMember] public string Proceed { get; set; }
        [DataMember] public string Insured { get; set; }
        [DataMember] public string EsgCertificateType { get; set; }
        [DataMember] public string EsgCertificateVerifier { get; set; }
    }

    [DataContract]
    public class NewIssueCalendarSeriesResponse
    {
        [DataMember] public List<CalendarSeries> Competitive { get; set; }
        [DataMember] public List<CalendarSeries> Negotiated { get; set; }
        [DataMember] public List<CalendarSeries> RecentlySold { get; set; }
    }
}
