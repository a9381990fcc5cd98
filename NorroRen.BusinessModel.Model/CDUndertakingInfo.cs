/*
 * Serializable data holder for one disclosure undertaking: name, LEI id, provider type, image
 * link, and optional filing-date and fiscal-year-end parts. The date parts are nullable, so an
 * unset value stays distinct from zero.
 */
using System;
using System.Xml.Serialization;

namespace NorroRen.BusinessModel.Model
{
    [Serializable]
    public class CDUndertakingInfo
    {
        public string ImageUrl { get; set; }
        public Int32? FilingOnMonth { get; set; }
        public Int32? FilingOnDay { get; set; }
        public Int32? FiscalYearEndMonth { get; set; }
        public Int32? FiscalYearEndDay { get; set; }
        public Int32? FilingAfterFiscalCount { get; set; }
        
        public string FilingAfterFiscalUnits { get; set; }
        public string Name { get; set; }
        public string LeiId { get; set; }
        public string ContemplatedBy { get; set; }
        public CDUndertakingProviderType ProviderType { get; set; }
    }
}
