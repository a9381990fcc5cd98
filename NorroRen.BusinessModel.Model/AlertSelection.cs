/*
 * Holds one alert subscription for a single Cusip9. It carries five CD…DocAlertFlag strings, three
 * lists of integer subcategory ids, and boolean trade, PM, short-document and "any selected"
 * indicators. It has no logic of its own: callers fill it and read it.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NorroRen.BusinessModel.Model
{
    [Serializable]
    [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    public class AlertSelection
    {
        [DataMember]
        public string Cusip9 { get; set; }
        [DataMember]
        public string CDEventDocAlertFlag { get; set; }
        [DataMember]
        public string CDFinancialDocAlertFlag { get; set; }
        [DataMember]
        public string CDUndisclosedDocAlertFlag { get; set; }
        [DataMember]
        public string CDABSDocAlertFlag { get; set; }
        [DataMember]
        public string CDBLDocAlertFlag { get; set; }
        /// <summary>
        /// Nothing here creates the three subcategory lists, so each stays null until a caller
        /// assigns it, and readers must check before iterating.
        /// </summary>
        [DataMember]
        public List<int> SubscribedEventSubcategories { get; set; }
        [DataMember]
        public List<int> SubscribedFinSubcategories { get; set; }
        [DataMember]
        public List<int> SubscribedABSSubcategories { get; set; }
        [DataMember]
        public bool TradeAlertFlag { get; set; }
        [DataMember]
        public bool PMDocAlertFlag { get; set; }
        [DataMember]
        public bool ShortDocAlertFlag { get; set; }
        [DataMember]
        public bool IsAnyCDEventDocSelected { get; set; }
        [DataMember]
        public bool IsAnyCDFinDocSelected { get; set; }
        [DataMember]
        public bool IsAnyCDABSDocSelected { get; set; }
    }
}
