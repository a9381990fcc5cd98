/*
 * Models a document submission: tracking ids, submitter and update details, type and status,
 * attached documents and a CUSIP list. It implements two submission interfaces and defaults to
 * type AV with empty lists. InstrumentTypeString turns the stored instrument code into a readable
 * name for display. The three XmlIgnore properties hold working values that are not written out
 * when the object is serialized to XML.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace NorroRen.BusinessModel.Model
{
    [Serializable]
    public class ShortSubmission: IDocumentSubmission, ISubmission
    {
        /// <summary>
        /// Lists start empty, not null; Type starts as AV and callers may overwrite it.
        /// </summary>
        public ShortSubmission()
        {
            CUSIPList = new List<SubmissionCUSIP>();
            Documents = new List<Document>();
            Type = "AV";
        }

        #region My Submissions Summary default sort order and status

        public string SubmissionId { get; set; }

        public string TransactionId { get; set; }

        public string UpdateUser { get; set; }

        public System.DateTime UpdateDate { get; set; }

        public EmmaTORROTOUserData EmmaTORROTOUserData { get; set; }

        public string SubmissionMethod { get; set; }

        public string SubmittingPrincipalTorrotoId { get; set; }

        public string SubmittingPrincipalCompany { get; set; }

        public string Type { get; set; }

        public string Status { get; set; }
        #endregion

        public List<Document> Documents { get; set; }

        public List<SubmissionCUSIP> CUSIPList { get; set; }

        public string InstrumentType { get; set; }

        /// <summary>
        /// Uses exact, case-sensitive matches: ARS and VRDO map to full names, and anything else,
        /// including null or a lowercase "ars", returns an empty string.
        /// </summary>
        public string InstrumentTypeString
        {
            get
            {
                if (InstrumentType == "ARS")
                {
                    return "Auction Rate Security";
                }
                if (InstrumentType == "VRDO")
                {
                    return "Variable Rate Demand Obligation";
                }
                return string.Empty;
            }
        }

        public bool DocumentNotAvailable { get; set; }

        public bool? TransitionPeriodFlag { get; set; }

        /// <summary>
        /// These three properties are skipped by XmlSerializer, so they come back null after an XML
        /// round trip.
        /// </summary>
        [XmlIgnore]
        public string DocumentDisclosureOption { get; set; }

        [XmlIgnore]
        public SubmissionInitializationResult SubmissionInitializationResult { get; set; }

        [XmlIgnore]
        public string DocumentTypeString { get; set; }
    }
}
