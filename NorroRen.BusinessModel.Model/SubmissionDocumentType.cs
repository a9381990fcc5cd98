/*
 * Maps a fixed set of document-type codes to immutable code and description pairs, built once in
 * the static constructor. Callers pass a list of codes and get back the matching shared instances.
 */
using System.Collections.Generic;

namespace NorroRen.BusinessModel.Model
{
    public class SubmissionDocumentType
    {
        /// <summary>
        /// Keyed by Code. Each instance is created once here and shared by every lookup, so equal
        /// codes always give the same object.
        /// </summary>
        private static readonly Dictionary<string, SubmissionDocumentType> _documentMap;

        /// <summary>
        /// Runs once before first use. Dictionary.Add throws on a repeated key, so each code may
        /// appear only once in this list.
        /// </summary>
        static SubmissionDocumentType()
        {
            _documentMap = new Dictionary<string, SubmissionDocumentType>();
            _documentMap.Add("OS", new SubmissionDocumentType("OS", "Official Statement"));
            _documentMap.Add("POS", new SubmissionDocumentType("POS", "Preliminary Official Statement"));
            _documentMap.Add("ARD", new SubmissionDocumentType("ARD", "Advance Refunding Document"));
            _documentMap.Add("SOS", new SubmissionDocumentType("SOS", "Remarketing Supplement to Official Statement"));
            _documentMap.Add("MFSDD", new SubmissionDocumentType("MFSDD", "MFS Disclosure Document"));

            _documentMap.Add("MFSDDS", new SubmissionDocumentType("MFSDDS", "MFS Disclosure Document Supplement"));
            _documentMap.Add("CDD", new SubmissionDocumentType("CDD", "Continuing Disclosure Document"));
            _documentMap.Add("VRDO-LOC", new SubmissionDocumentType("VRDO-LOC", "Letters of Credit Agreement"));
            _documentMap.Add("VRDO-SPA", new SubmissionDocumentType("VRDO-SPA", "Stand-by Bond Purchase Agreement"));
            _documentMap.Add("VRDO-OTHER", new SubmissionDocumentType("VRDO-OTHER", "Obligation to Provide Liquidity"));
            _documentMap.Add("ARS-DEFINE", new SubmissionDocumentType("ARS-DEFINE", "Document Defining Auction Procedures and Interest Rate Setting Mechanisms"));

            //POS documents
            _documentMap.Add("", new SubmissionDocumentType("", "Select Document Type"));
            _documentMap.Add("NOTICE_OF_SALE", new SubmissionDocumentType("NOTICE_OF_SALE", "Notice of Sale"));
            _documentMap.Add("ADVERTISEMENT", new SubmissionDocumentType("ADVERTISEMENT", "Advertisement"));
            _documentMap.Add("OTHER_POS_DOC", new SubmissionDocumentType("OTHER_POS_DOC", "Related Document"));
        }

        /// <summary>
        /// Private, so the entries in the map are the only instances that exist.
        /// </summary>
        private SubmissionDocumentType(string code, string description)
        {
            Code = code;
            Description = description;
        }

        public string Code { get; private set; }



        public string Description { get; private set; }

        /// <summary>
        /// The dictionary indexer throws KeyNotFoundException for a code not in the map and
        /// ArgumentNullException for a null key.
        /// </summary>
        private static SubmissionDocumentType GetSubmissionDocumentType(string documentTypeKey)
        {
            return _documentMap[documentTypeKey];
        }

        /// <summary>
        /// Keeps the input order and length, and a repeated key yields the same shared instance
        /// twice. Any unknown key makes the whole call throw, and a null list throws on the
        /// foreach.
        /// </summary>
        public static List<SubmissionDocumentType> GetSubmissionDocumentType(List<string> documentTypeKeys)
        {
            List<SubmissionDocumentType> submissionDocumentTypes = new List<SubmissionDocumentType>();

            foreach (string documentTypeKey in documentTypeKeys)
            {
                submissionDocumentTypes.Add(GetSubmissionDocumentType(documentTypeKey));
            }
            return submissionDocumentTypes;
        }
    }
}
