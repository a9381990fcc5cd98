/*
 * Builds readable names for a Document from its type code, user description and status.
 * DocTypeDisplayName maps fixed codes to labels, except for four codes whose labels come from a
 * disclosure-type list. That list is loaded through DocumentDisclosureOptionDAO and kept in the
 * process-wide MemoryCache for one day. DisplayName builds on that label and falls back to the raw
 * type code and number when no label is found.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Caching;
using System.Text;
using NorroRen.Business.DataAccess.DAO;
using NorroRen.BusinessModel.Model;

namespace NorroRen.Business.Domain.Formatter
{
    public class DocumentFormatter
    {
        private readonly Document _document;

        public DocumentFormatter(Document document)
        {
            _document = document;
        }

        public string DisplayName 
        {
            get
            {
                // An unrecognised DocType, or one of the four cached types with no matching key,
                // leaves this empty or null. For example, DocType "XYZ" with DocNum "12" gives
                // "XYZ-12".
                string docType = DocTypeDisplayName;
                if (string.IsNullOrEmpty(docType))
                {
                    return string.Format("{0}-{1}", _document.DocType, _document.DocNum);
                }
                else
                {
                    StringBuilder displayName = new StringBuilder();
                    // A user description replaces the type label rather than adding to it. For
                    // example, an "OS" document with no description and Status "NOTCURRENT" yields
                    // "Official Statement (Archived)".
                    if (string.IsNullOrEmpty(_document.UserDefinedDescription))
                    {
                        displayName.Append(docType);
                    }
                    else
                    {
                        displayName.Append(_document.UserDefinedDescription);
                    }
                    if (_document.Status == "NOTCURRENT")
                    {
                        displayName.Append(" (Archived)");
                    }
                    return displayName.ToString();
                }
            }
        }

        public string DocTypeDisplayName
        {
            get
            {
                // Stays empty for any code without a case, which DisplayName then treats as an
                // unknown type.
                string docTypeDisplayName = string.Empty;
                switch (_document.DocType)
                {
                    case "OS":
                        docTypeDisplayName = "Official Statement";
                        break;

                    case "POS":
                        docTypeDisplayName = "Preliminary Official Statement";
                        break;

                    case "OSA":
                        docTypeDisplayName = "Amendment";
                        break;

                    case "ARD":
                        docTypeDisplayName = "Advance Refunding";
                        break;

                    case "SOS":
                        docTypeDisplayName = "Remarketing Supplement to Official Statement";
                        break;

                    case "MFSDD":
                        docTypeDisplayName = "Disclosure Document";
                        break;

                    case "MFSDDS":
                        // Supplements are numbered by DisplayOrder, so DisplayOrder 3 gives
                        // "Supplement 3".
                        docTypeDisplayName = string.Format("{0} {1}", "Supplement", _document.DisplayOrder);
                        break;

                    case "CDD":
                        docTypeDisplayName = "Continuing Disclosure Document";
                        break;

                    case "NOTICE_OF_SALE":
                        docTypeDisplayName = "Notice of Sale";
                        break;

                    case "ADVERTISEMENT":
                        docTypeDisplayName = "Advertisement";
                        break;

                    case "OTHER_POS_DOC":
                        docTypeDisplayName = "Related Document";
                        break;

                    case "VRDO-LOC":
                        docTypeDisplayName = DocTypeNameLettersOfCreditAgreement();
                        break;

                    case "VRDO-SPA":
                        docTypeDisplayName = DocTypeNameBondPurchaseAgreement();
                        break;

                    case "VRDO-OTHER":
                        docTypeDisplayName = DocTypeNameObligationToProvideLiquidity();
                        break;

                    case "ARS-DEFINE":
                        docTypeDisplayName = DocTypeNameCurrentAuctionProcedures();
                        break;
                }

                return docTypeDisplayName;
            }
        }

        /// <summary>
        /// Looks up the label whose Key is "VRDO-LOC" in the cached list and returns null when the
        /// list has no such entry. The next three methods do the same for their own keys.
        /// </summary>
        private static string DocTypeNameLettersOfCreditAgreement()
        {
            List<DocumentDisclosureType> docTypes;
            docTypes = GetDocumentDisclosureTypes();
            DocumentDisclosureType docType = docTypes.FirstOrDefault(p => p.Key == "VRDO-LOC");
            return docType == null ? null : docType.Label;
        }

        private static string DocTypeNameBondPurchaseAgreement()
        {
            List<DocumentDisclosureType> docTypes;

            docTypes = GetDocumentDisclosureTypes();
            DocumentDisclosureType docType = docTypes.FirstOrDefault(p => p.Key == "VRDO-SPA");
            return docType == null ? null : docType.Label;
        }

        private static string DocTypeNameObligationToProvideLiquidity()
        {
            List<DocumentDisclosureType> docTypes;

            docTypes = GetDocumentDisclosureTypes();
            DocumentDisclosureType docType = docTypes.FirstOrDefault(p => p.Key == "VRDO-OTHER");
            return docType == null ? null : docType.Label;
        }

        private static string DocTypeNameCurrentAuctionProcedures()
        {
            List<DocumentDisclosureType> docTypes;

            docTypes = GetDocumentDisclosureTypes();
            DocumentDisclosureType docType = docTypes.FirstOrDefault(p => p.Key == "ARS-DEFINE");
            return docType == null ? null : docType.Label;
        }
        
        private static List<DocumentDisclosureType> GetDocumentDisclosureTypes()
        {
            // MemoryCache.Default is shared by the whole process, so every DocumentFormatter
            // instance reads the same list under the same key.
            ObjectCache cache = MemoryCache.Default;
            
            // The as cast turns a missing entry, or an entry of another type, into null, and null
            // triggers a reload from the DAO.
            List<DocumentDisclosureType> docTypes = cache["AVTDocumentDisclosureTypes"] as List<DocumentDisclosureType>;
            if (docTypes == null)
            {
                CacheItemPolicy policy = new CacheItemPolicy();
                DocumentDisclosureOptionDAO.GetAllAVTDocumentDisclosures(out docTypes);

                // Absolute expiration removes the entry one day after it was loaded, however often
                // it is used, so label changes in the data source appear at most a day later.
                policy.AbsoluteExpiration = System.DateTime.Now.AddDays(1.00);
                cache.Set("AVTDocumentDisclosureTypes", docTypes, policy);
            }

            return docTypes;
        }
    }
}
