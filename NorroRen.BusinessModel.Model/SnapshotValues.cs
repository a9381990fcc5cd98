/*
 * Holds principal amount, maturity and dated dates, and award and first-execution times, each
 * nullable, serialized under short XML element names. The time zones are kept as separate strings
 * next to their date-times.
 */
using System;
using System.Xml.Serialization;

namespace NorroRen.BusinessModel.Model
{
    [Serializable]
    public class SnapshotValues
    {
        [XmlElement("PrinAmt")]
        public decimal? PrincipalAmount { get; set; }

        [XmlElement("PrinAmtInd")]
        public string PrincipalAmountInd { get; set; }

        [XmlElement("MatDtKbs")]
        public DateTime? MaturityDateKbs { get; set; }

        [XmlElement("DtdDtKbs")]
        public DateTime? DatedDateKbs { get; set; }

        [XmlElement("FmlAwdSlDt")]
        public DateTime? FormalAwardSaleDateTime { get; set; }

        [XmlElement("FmlAwdSlTZ")]
        public string FormalAwardSaleTimeZone { get; set; }

        [XmlElement("FstExecDT")]
        public DateTime? FirstExecutionDateAndTime { get; set; }

        [XmlElement("FstExecTZ")]
        public string FirstExecutionTimeZone { get; set; }
    }
}
