/*
 * Collects an issuer's documents by category (official statements, continuing disclosure,
 * archived, VRDO, presale and others), along with submission contacts and the
 * continuing-disclosure file set.
 */
using System;
using System.Collections.Generic;
using NorroRen.BusinessModel.Model;

namespace NorroRen.Business.DataAccess.DTO
{
    [Serializable]
    public class ImportantDocuments
    {
        public List<Document> ActiveOsDocuments { get; set; }
        public List<Document> ActiveCdDocuments { get; set; }
        public List<Document> ActiveCdFinancialDocuments { get; set; }
        public List<Document> ActiveCdEventDocuments { get; set; }
        public List<Document> ActiveArdDocuments { get; set; }
        public List<Document> AllArchivedDocuments { get; set; }
        public List<SubmissionContact> SubmissionContacts { get; set; }
        public ContinuingDisclosureDocuments ContinuingDisclosure { get; set; }
        public List<Document> ActiveVrdoDocuments { get; set; }
        public List<Document> ActiveArsDocuments { get; set; }
        public List<Document> ActivePresaleDocuments { get; set; }

        /// <summary>
        /// Every document list starts empty so callers can append straight away. SubmissionContacts
        /// and ContinuingDisclosure are not set here and stay null until a caller assigns them.
        /// </summary>
        public ImportantDocuments()
        {
            ActiveOsDocuments = new List<Document>();
            ActiveCdDocuments = new List<Document>();
            ActiveArdDocuments = new List<Document>();
            AllArchivedDocuments = new List<Document>();
            ActiveVrdoDocuments = new List<Document>();
            ActiveArsDocuments = new List<Document>();
            ActivePresaleDocuments = new List<Document>();
            ActiveCdEventDocuments = new List<Document>();
            ActiveCdFinancialDocuments = new List<Document>();
        }
    }
}
