using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NorroRen.BusinessModel.Model
{
    [Serializable]
    [DataContract]
    public class AlertRegistration
    {
        [DataMember]
        public string UserAccountId { get; set; }

        [DataMember]
        public string Cusip9 { get; set; }

        [DataMember]
        public DateTime? SubscribeDate { get; set; }

        [DataMember]
        public DateTime? LastEmailSentDate { get; set; }

        [DataMember]
        public string GroupName { get; set; }

        [DataMember]
        public string GroupId { get; set; }

        [DataMember]
        public bool TradeAlertFlag { get; set; }

        [DataMember]
        public bool PMDocAlertFlag { get; set; }

        [DataMember]
        public bool CDEventDocAlertFlag { get; set; }

        [DataMember]
        public bool CDFinancialDocAlertFlag { get; set; }

        [DataMember]
        public bool CDUndisclosedDocAlertFlag { get; set; }

        /// <summary>
        /// Nullable, unlike the other doc flags, so "not set" stays distinct from false.
        /// </summary>
        [DataMember]
        public bool? CDABSDocAlertFlag { get; set; }

        [DataMember]
        public bool? CDBLDocAlertFlag { get; set; }

        [DataMember]
        public bool ShortDocAlertFlag { get; set; }
        #region Quick Maintenance Fileds

        [DataMember]
        public string State { get; set; }

        [DataMember]
        public string IssuerName { get; set; }
        /// <summary>
        /// Issue description. This can be like "General obligation"
        /// Or a sale
        /// </summary>
        [DataMember]
        public string MaturityDesc { get; set; }

        [DataMember]
        public  string IssueId { get; set; } 
        #endregion

        [DataMember]
        public string PlanDesc { get; set; }

        [DataMember]
        public string CDEventDocAlertInd { get; set; }

        [DataMember]
        public string CDFinancialDocAlertInd { get; set; }

        [DataMember]
        public string CDABSDocAlertInd { get; set; }

        /// <summary>
        /// list of Event Subcategories that the user is subscribe to for a cusip
        /// </summary>
        [DataMember]
        public List<int> SubscribedEventSubcategories { get; set; }

        /// <summary>
        /// list of FIN Subcategories that the user is subscribe to for a cusip
        /// </summary>
        [DataMember]
        public List<int> SubscribedFinSubcategories { get; set; }

        /// <summary>
        /// list of ABS Subcategories that the user is subscribe to for a cusip
        /// </summary>
        [DataMember]
        public List<int> SubscribedABSSubcategories { get; set; }

        /// <summary>
        /// If not need to have group associated with this cusip
        /// </summary>
        public static readonly string GROUPIDFORINDIVIDUALCUSIP = "AS1";

        public static readonly string GROUPNAMEFORINDIVIDUALCUSIP = "NONE";

        /// <summary>
        /// Initializes the subcategory lists so callers can add to them without null checks.
        /// </summary>
        public AlertRegistration(string cusip9)
        {
            Cusip9 = cusip9;
            SubscribedEventSubcategories = new List<int>();
            SubscribedFinSubcategories = new List<int>();
            SubscribedABSSubcategories = new List<int>();
        }

        public AlertRegistration()
        {
            SubscribedEventSubcategories = new List<int>();
            SubscribedFinSubcategories = new List<int>();
            SubscribedABSSubcategories = new List<int>();
        }
    }
}
