/*
 * Assembles and reshapes lists of Document and SubmissionFile objects for submissions, CUSIPs and
 * issues. Instance methods read through the four DAO interfaces given to the constructor. The
 * static helpers build their own DocumentDAO or call static DAO methods, so they bypass any
 * injected substitutes. The results are shaped in several ways: linking parent and child
 * documents, numbering file UIDs, filtering by document type or status, keeping only the newest
 * copy of each file ID, and choosing which OS file to preview. For 529-style issues,
 * Get529DocLists loads every file once and attaches that same list to both the active and the
 * archived documents.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using NorroRen.BusinessModel.Model;
using NorroRen.Business.DataAccess.DTO;
using log4net;

namespace NorroRen.Business.DataAccess.DAO
{
    public class DocumentBuilder : IDocumentBuilder
    {
        /// <summary>
        /// Logger named "Info"; it is used only for the debug timing lines in the 529 loading
        /// methods.
        /// </summary>
        private static readonly ILog _log = LogManager.GetLogger("Info");

        #region Data

        private readonly IDocumentDAO _documentDao;
        private readonly IShortDocumentDAO _shortDocumentDao;
        private readonly ISecurityDocumentDAO _securityDocumentDao;
        private readonly ISubmissionFileDAO _submissionFileDao;

        #endregion Data

        /// <summary>
        /// Default constructor that wires the concrete DAOs; the second constructor lets tests pass
        /// substitutes.
        /// </summary>
        [ExcludeFromCodeCoverage]
        public DocumentBuilder() : this( new DocumentDAO(), new ShortDocumentDAO(), new SecurityDocumentDAO(), new SubmissionFileDAO()) { }

        /// <summary>
        /// Stores the DAOs as given, without null checks, so a null argument only fails when a
        /// method that uses it is called.
        /// </summary>
        public DocumentBuilder(IDocumentDAO documentDao,
                               IShortDocumentDAO shortDocumentDao,
                               ISecurityDocumentDAO securityDocumentDao,
                               ISubmissionFileDAO submissionFileDao)
        {
            _documentDao = documentDao;
            _shortDocumentDao = shortDocumentDao;
            _securityDocumentDao = securityDocumentDao;
            _submissionFileDao = submissionFileDao;
        }

        /// <summary>
        /// Expects every element to be a Document, because the UID pass casts each one back.
        /// Documents marked REMOVED are left out of the result but can still be attached as
        /// children of kept documents.
        /// </summary>
        public static List<IDocumentFileManager> BuildFlatIDocumentListFromSubmissionDocuments(List<Document> documents)
        {
            List<IDocumentFileManager> flatDocList = new List<IDocumentFileManager>();

            foreach (var doc in documents)
            {
                // Applies to every document, including REMOVED ones, so a display order of 0
                // always becomes 1.
                doc.DisplayOrder = (doc.DisplayOrder == 0) ? 1 : doc.DisplayOrder;
                if (doc.Status != "REMOVED")
                {
                    doc.ChildDocuments.Clear(); // we clear the list because we are building it brand new here

                    // Scans the whole input for each document, so linking is quadratic in the list
                    // size. Children stay in the flat list as well as under their parent. A
                    // document with a null DocumentId gets no children.
                    foreach (var childDoc in documents)
                    {
                        if ((doc.DocumentId != null) && (doc.DocumentId.Equals(childDoc.ParentDocumentId)))
                        {
                            doc.ChildDocuments.Add(childDoc);
                            childDoc.Parent = doc;
                        }
                    }
                    flatDocList.Add(doc);
                }
            }

            // Uses List.Sort with the elements' default comparison, so the final order comes from
            // how Document compares itself.
            flatDocList.Sort();

            // now go through the filelist and set UID's properly
            // we have to do this after the sort, because we sort the outcome and filelists nested in them
            var nextUid = 0;

            // UIDs run 0, 1, 2… across the sorted documents and skip REMOVED files. For example,
            // document A with files f1, f2 (REMOVED) and f3, followed by document B with f4, gives
            // f1=0, f3=1 and f4=2.
            foreach (var doc in flatDocList)
            {
                foreach (var file in ((Document)doc).SubmissionFiles)
                {
                    if (file.Status != "REMOVED")
                    {
                        file.Uid = nextUid++;
                    }
                }
            }

            return flatDocList;
        }

        /// <summary>
        /// Adds each document's file count plus one, counting REMOVED files too. For documents with
        /// 2 and 3 files this gives 3+4=7. For the list
        /// BuildFlatIDocumentListFromSubmissionDocuments returned, the result is therefore greater
        /// than every UID it assigned.
        /// </summary>
        public static int NextUid(IEnumerable<IDocumentFileManager> flatDocumentList)
        {
            var nextUid = 0;
            foreach (var doc in flatDocumentList)
            {
                nextUid += ((Document)doc).SubmissionFiles.Count + 1;
            }
            return nextUid;
        }

        /// <summary>
        /// Casts each item back to Document in input order; an item of any other type throws
        /// InvalidCastException.
        /// </summary>
        public static List<Document> BuildSubmissionDocumentsFromFlatIDocumentList(IEnumerable<IDocumentFileManager> flatIDocList)
        {
            List<Document> documents = new List<Document>();
            foreach (var idoc in flatIDocList)
            {
                documents.Add((Document)idoc);
            }
            return documents;
        }

        /// <summary>
        /// Keeps only documents whose DocType is exactly OS, POS or SOS (case-sensitive), in the
        /// order the DAO returned them.
        /// </summary>
        public List<Document> GetActiveOSDocumentsByCusip(string cusip)
        {
            List<Document> documents = _documentDao.GetDocumentsByCusip(cusip);
            List<string> documentTypeList = new List<string>
            {
                "OS",
                "POS",
                "SOS"
            };
            return FilterDocumentListByDocumentTypes(documents, documentTypeList);
        }

        /// <summary>
        /// Concatenates five separate queries in a fixed order (OS, ARD, CD, VRDO, ARS) without
        /// removing duplicates.
        /// </summary>
        public List<Document> GetAllActiveCusip9DocumentsByCusip(string validatedCusip)
        {
            List<Document> os = GetActiveOSDocumentsByCusip(validatedCusip);
            List<Document> ard = _documentDao.GetActiveARDDocumentsByCusip(validatedCusip);
            List<Document> cd = _documentDao.GetActiveCDDocumentsByCusip(validatedCusip);
            List<Document> vrdo = _shortDocumentDao.GetShortDocumentsByCusip9(validatedCusip, "VRDO");
            List<Document> ars = _shortDocumentDao.GetShortDocumentsByCusip9(validatedCusip, "ARS");
            List<Document> documents = new List<Document>();
            documents.AddRange(os);
            documents.AddRange(ard);
            documents.AddRange(cd);
            documents.AddRange(vrdo);
            documents.AddRange(ars);

            return documents;
        }

        /// <summary>
        /// Loads the active ARD documents for the CUSIP, then keeps those that list it among the
        /// refunded or unrefunded CUSIPs.
        /// </summary>
        public List<Document> GetActiveARRefundedDocumentByCusip(string cusip)
        {
            List<Document> ardDocuments = _documentDao.GetActiveARDDocumentsByCusip(cusip);
            return GetDocumentsByRelationshipType(cusip, "REFUNDED_ORIGINAL", ardDocuments);
        }

        public List<Document> GetActiveCDDocumentsByCusip(string cusip)
        {
            return _documentDao.GetActiveCDDocumentsByCusip(cusip);
        }

        /// <summary>
        /// Implementation of kind of Transformer Pattern - originally coded additional method to separate out
        /// the to different call but this is based on AR or CD
        /// this method is designed to limit the data access
        /// </summary>
        public static List<Document> GetDocumentsByRelationshipType(string cusip, string typeToFind, IEnumerable<Document> documents)
        {
            List<Document> references = new List<Document>();

            foreach (var document in documents)
            {
                // Only REFUNDING, REFUNDED_ORIGINAL and CD are recognised; any other typeToFind
                // returns an empty list. REFUNDED_ORIGINAL matches on any of three CUSIP lists.
                if (typeToFind == "REFUNDING")
                {
                    if (document.OriginalCUSIP9OfRefundingSecurities.Contains(cusip))
                    {
                        references.Add(document);
                    }
                }
                else if (typeToFind == "REFUNDED_ORIGINAL")
                {
                    if (document.OriginalCUSIP9OfRefundedSecurities.Contains(cusip) ||
                        document.NewCUSIP9OfRefundedSecurities.Contains(cusip) ||
                        document.NewCUSIP9OfUnrefundedSecurities.Contains(cusip))
                    {
                        references.Add(document);
                    }
                }
                else if (typeToFind == "CD")
                {
                    if (document.Cusip9OfContinuingDisclosureSecurities.Contains(cusip))
                    {
                        references.Add(document);
                    }
                }
            }

            return references;
        }

        /// <summary>
        /// Explicit interface implementation that delegates to the static overload and turns a null
        /// result into an empty list, so interface callers never see null.
        /// </summary>
        List<Document> IDocumentBuilder.GetActiveOSDocumentsByIssueType(Issue issue)
        {
            List<Document> osDocuments = GetActiveOSDocumentsByIssueType(issue);

            return (osDocuments != null) ? osDocuments : new List<Document>();
        }

        /// <summary>
        /// Returns an empty list for null input. Files from REMOVED documents and REMOVED files are
        /// always skipped. NOTCURRENT files are also skipped when filteroutArchivedFiles is true.
        /// </summary>
        public List<SubmissionFile> BuildSubmissionFileListFromDocumentList(List<Document> documents, bool filteroutArchivedFiles, bool removeDuplicateFileIds = true)
        {
            List<SubmissionFile> files = new List<SubmissionFile>();
            
            if (documents != null)
            {
                foreach (Document document in documents)
                {
                    if (document.Status != "REMOVED")
                    {
                        foreach (SubmissionFile file in document.SubmissionFiles)
                        {
                            if (file.Status != "REMOVED")
                            {
                                if(filteroutArchivedFiles)
                                {
                                    if(file.Status != "NOTCURRENT")
                                    {
                                        AddFileToFileList(document, file, removeDuplicateFileIds, files);                                        
                                    }
                                }
                                else
                                {
                                    AddFileToFileList(document, file, removeDuplicateFileIds, files);
                                }
                            }
                        }
                    }
                }
            }

            return files;
        }

        /// <summary>
        /// Alias that forwards all three arguments unchanged.
        /// </summary>
        public List<SubmissionFile> BuildSubmissionFilesFromDocuments(List<Document> documents, bool filteroutArchivedFiles, bool removeDuplicateFileIds = true)
        {
            return BuildSubmissionFileListFromDocumentList(documents, filteroutArchivedFiles, removeDuplicateFileIds);
        }

        /// <summary>
        /// Sets the file's Parent to its document even when de-duplication keeps an older file with
        /// the same ID, because the assignment comes after the add.
        /// </summary>
        private static void AddFileToFileList(Document document, SubmissionFile file, bool removeDuplicateFileIds, List<SubmissionFile> files)
        {
            if (!removeDuplicateFileIds)
            {
                files.Add(file);
            }
            else
            {
                AddFileToFileListWithCheckForLatestFile(files, file);
            }

            file.Parent = document;
        }

        /// <summary>
        /// Output order follows documentList. Documents with a null DocType never match. A document
        /// is added once for each matching entry, so a repeated type in the filter list repeats the
        /// document.
        /// </summary>
        public static List<Document> FilterDocumentListByDocumentTypes(IEnumerable<Document> documentList, List<string> documentTypeFilterList)
        {
            List<Document> filteredDocumentList = new List<Document>();

            foreach (Document document in documentList)
            {
                foreach (string documentType in documentTypeFilterList)
                {
                    if (document.DocType != null && document.DocType.Equals(documentType))
                    {
                        filteredDocumentList.Add(document);
                    }
                }
            }

            return filteredDocumentList;
        }

        /// <summary>
        /// A null issue yields an empty list instead of an exception.
        /// </summary>
        public static List<Document> GetActiveOSDocumentsByIssueType(Issue issue)
        {
            if (issue == null)
            {
                return new List<Document>();
            }

            return GetActiveOsDocumentsByIssueType(issue.IssueId, issue.IssueType, issue.SecurityType, issue.TransactionId);
        }

        public static List<Document> GetActiveOsDocumentsByIssueType(string issueId, string issueType, string securityType, string transactionId)
        {
            List<Document> documents;

            // The 529, OTHERMFS and ABLE issue types are loaded from the 529 plan queries. Every
            // other issue type is routed by securityType: CUSIP9 uses issue and transaction IDs,
            // and any other value, including null, takes the non-CUSIP query.
            switch (issueType)
            {
                case "529":
                case "OTHERMFS":
                case "ABLE":
                    documents = GetActiveOSDocumentsForMFS(issueId);
                    // filter out OLD 529 files (prior rel 2.0, 3.3)
                    foreach (var document in documents)
                    {
                        // Strips NOTCURRENT files from the returned documents themselves, so
                        // callers see only current files for these issue types.
                        document.SubmissionFiles.RemoveAll(file => file.Status == "NOTCURRENT");
                    }
                    break;
                default:
                    switch (securityType)
                    {
                        case "CUSIP9":
                            // The method is static, so it creates a fresh DocumentDAO here instead
                            // of using the injected one.
                            documents = new DocumentDAO().GetActiveCusip9DocumentsByIssueIdAndTransactionId(issueId, transactionId);
                            break;

                        default: // Non-Cusip
                            documents = new DocumentDAO().GetActiveOSNonCusipIssueDocuments(issueId);
                            break;
                    }

                    break;
            }

            return documents;
        }

        /// <summary>
        /// Only the 529, OTHERMFS and ABLE types return documents; other types and a null issue
        /// give an empty list. Unlike the static overload, NOTCURRENT files are not removed here.
        /// </summary>
        public List<Document> GetActiveOSDocumentsByIssueTypeWithArchivedFiles(Issue issue)
        {
            List<Document> documents = new List<Document>();
            if (issue != null)
            {
                switch (issue.IssueType)
                {
                    case "529":
                    case "OTHERMFS":
                    case "ABLE":
                        documents = GetActiveOSDocumentsForMFS(issue.IssueId);
                        break;
                }
            }
            return documents;
        }

        /// <summary>
        /// Returns null for a null issue, unlike the active-document methods, which return empty
        /// lists.
        /// </summary>
        public List<Document> GetAllArchivedDocumentsByIssueType(Issue issue)
        {
            if (issue != null)
            {
                List<Document> documents;

                switch (issue.IssueType)
                {
                    case "529":
                    case "OTHERMFS":
                    case "ABLE":
                        documents = GetAllArchived529OrMSFDocumentsByIssueId(issue.IssueId);
                        break;
                    default:
                        switch (issue.SecurityType)
                        {
                            case "CUSIP9":
                                // A submitted CUSIP9 issue is looked up by issue and transaction
                                // ID. An unsubmitted one is looked up by its hash ID, which
                                // queries only archived CD documents.
                                if (issue.IsSubmitted)
                                {
                                    documents = GetAllArchivedDocumentsByIssueIdAndTransactionId(issue.IssueId, issue.TransactionId);
                                }
                                else
                                {
                                    documents = GetAllArchivedDocumentsByIssueHashId(issue.IssueHashId);
                                }
                                break;
                       
                            default:
                                documents = GetAllArchivedNonCusipDocumentsByIssueId(issue.IssueId);
                                break;
                        }
                        break;
                }
                return documents;
            }
            return null;
        }

        /// <summary>
        /// Uses a static DocumentDAO method, so the injected _documentDao is not involved.
        /// </summary>
        private List<Document> GetAllArchivedNonCusipDocumentsByIssueId(string issueId)
        {
            List<Document> documents = DocumentDAO.GetArchivedNonCusipDocumentsByIssueId(issueId);
            return documents;
        }

        /// <summary>
        /// Appends ARD and then CD results onto the list object returned by the OS query. The CD
        /// query is called with a null hash ID and the issue and transaction IDs.
        /// </summary>
        public List<Document> GetAllArchivedDocumentsByIssueIdAndTransactionId(string issueId, string transactionId)
        {
            List<Document> documents = _documentDao.GetArchivedOSDocumentsByIssueIDAndTransactionID(issueId, transactionId);
            documents.AddRange(_documentDao.GetArchivedARDDocumentsByIssueIDAndTransactionID(issueId, transactionId));
            documents.AddRange(_documentDao.GetArchivedCDDocumentsByIssue(null, issueId, transactionId));
            return documents;
        }

        public List<Document> GetAllArchived529OrMSFDocumentsByIssueId(string issueId)
        {
            return _documentDao.GetArchived529MSFDocumentsByIssueIdV2(issueId);
        }

        /// <summary>
        /// Queries archived CD documents by hash ID only, passing null for both the issue ID and
        /// the transaction ID.
        /// </summary>
        public List<Document> GetAllArchivedDocumentsByIssueHashId(string issueHashId)
        {
            return _documentDao.GetArchivedCDDocumentsByIssue(issueHashId, null, null);
        }

        /// <summary>
        /// Sums the raw file sizes of every file, whatever its status. A file with no size counts
        /// as 0; no compression factor is applied.
        /// </summary>
        public static int GetEstimatedZipSizeForRollup(IEnumerable<Document> documents)
        {
            int estimatedSize = 0;

            foreach (var doc in documents)
            {
                foreach (var file in doc.SubmissionFiles)
                {
                    estimatedSize += file.FileSize.HasValue ? file.FileSize.Value : 0;
                }
            }

            return estimatedSize;
        }

        /// <summary>
        /// Same sum as the document overload, over a flat file list.
        /// </summary>
        [ExcludeFromCodeCoverage]
        public static int GetEstimatedZipSizeForRollup(IEnumerable<SubmissionFile> files)
        {
            int estimatedSize = 0;

            foreach (var file in files)
            {
                estimatedSize += file.FileSize.HasValue ? file.FileSize.Value : 0;
            }

            return estimatedSize;
        }

        /// <summary>
        /// Static pass-through that creates its own DocumentDAO instance.
        /// </summary>
        public static List<Document> GetPrimaryDocumentsFor529PlanByIssueId(string issueId)
        {
            return new DocumentDAO().GetPrimaryDocumentsFor529PlanByIssueId(issueId);
        }

        public static List<Document> GetDocumentsByTransactionId(string transactionId)
        {
            return DocumentDAO.GetDocumentsByTransactionId(transactionId);
        }

        /// <summary>
        /// Reads pre-sale documents through a static PreSaleSubmissionDAO method.
        /// </summary>
        public static List<Document> GetPreSaleDocumentsByTransactionId(string transactionId)
        {
            return PreSaleSubmissionDAO.GetPreSaleDocumentsByTransactionId(transactionId);
        }

        /// <summary>
        /// Instance method, but it still creates a new DocumentDAO instead of using _documentDao.
        /// </summary>
        public List<Document> GetARDDocumentListByIssueIDAndTransactionID(string issueId, string transactionId)
        {
            return new DocumentDAO().GetARDDocumentsByIssueIDAndTransactionID(issueId, transactionId);
        }

        /// <summary>
        /// Returns the primary 529 plan documents followed by the supplemental ones, with file
        /// statuses untouched.
        /// </summary>
        private static List<Document> GetActiveOSDocumentsForMFS(string issueId)
        {
            List<Document> documents = new List<Document>();
            DocumentDAO dao = new DocumentDAO();

            documents.AddRange(dao.GetPrimaryDocumentsFor529PlanByIssueId(issueId));
            documents.AddRange(dao.GetSupplementalDocumentsBy529Plan(issueId));

            return documents;
        }

        /// <summary>
        /// Keeps one entry per FileId. A later file replaces the stored one only when both have
        /// posting dates and the new date is later. The replacement moves to the end of the list.
        /// On a tie or a missing date, the first file seen stays. For example, F1 posted day 1
        /// followed by F1 posted day 3 keeps the day-3 copy; if the second copy has no date, the
        /// day-1 copy stays.
        /// </summary>
        private static void AddFileToFileListWithCheckForLatestFile(List<SubmissionFile> files, SubmissionFile file)
        {
            SubmissionFile foundFile =
                files.Find(
                    fileToFind =>
                    fileToFind.FileId == file.FileId
                );

            if (foundFile != null)
            {
                if (foundFile.PostingDate.HasValue && file.PostingDate.HasValue 
                    && foundFile.PostingDate.Value < file.PostingDate.Value)
                {
                    files.Remove(foundFile);
                    files.Add(file);
                }
            }
            else
            {
                files.Add(file);
            }
        }

        /// <summary>
        /// Returns the first file whose FileId and DocumentId both match, or null when none does or
        /// the list is empty.
        /// </summary>
        public static SubmissionFile FindSubmissionFile(List<SubmissionFile> files, string documentId, string fileId)
        {
            SubmissionFile foundFile = null;

            if (files.Count > 0)
            {
                foreach (SubmissionFile file in files)
                {
                    if (file.FileId.Equals(fileId) && file.DocumentId.Equals(documentId))
                    {
                        foundFile = file;
                        break;
                    }
                }
            }

            return foundFile;
        }

        /// <summary>
        /// Keeps entries of the given disclosure type that share a calendar day with the first such
        /// entry, comparing short date strings so the time of day is ignored. It yields the latest
        /// day only if the input is ordered newest first. Entries without a posting date are
        /// dropped. It then keeps one entry per FileId. For example, A(day 10), B(day 10), A(day
        /// 10), C(day 9) gives A, B.
        /// </summary>
        public List<ContinuingDisclosureSubmissionFileDTO> GetMostRecentCDFilesByDisclosureType(List<ContinuingDisclosureSubmissionFileDTO> ardFiles, ContinuingDisclosureType disclosureType)
        {
            List<ContinuingDisclosureSubmissionFileDTO> recentCDFilesByDate = new List<ContinuingDisclosureSubmissionFileDTO>();

            if (ardFiles.Count > 0)
            {
                var recentCdFilesByDisclosureType = ardFiles.FindAll(cdFileTofilter => cdFileTofilter.DisclosureType == disclosureType);

                if (recentCdFilesByDisclosureType.Count > 0)
                {
                    recentCDFilesByDate = recentCdFilesByDisclosureType.FindAll(cdFileTofilter => cdFileTofilter.SubmissionFile.PostingDate.HasValue && cdFileTofilter.SubmissionFile.PostingDate.Value.ToShortDateString() == (recentCdFilesByDisclosureType[0].SubmissionFile.PostingDate.HasValue ? recentCdFilesByDisclosureType[0].SubmissionFile.PostingDate.Value.ToShortDateString() : String.Empty));
                }
            }

            List<ContinuingDisclosureSubmissionFileDTO> sfRecentSFByDisclosureType = GetUniqueFileFromCDRecentFilesList(recentCDFilesByDate);


            return sfRecentSFByDisclosureType;
        }

        /// <summary>
        /// Alias that forwards to GetMostRecentCDFilesByDisclosureType.
        /// </summary>
        public List<ContinuingDisclosureSubmissionFileDTO> GetMostRecentCDFileListByDisclosureType(List<ContinuingDisclosureSubmissionFileDTO> ardFiles, ContinuingDisclosureType disclosureType)
        {
            return GetMostRecentCDFilesByDisclosureType(ardFiles, disclosureType);
        }

        /// <summary>
        /// The first occurrence of each FileId wins and order is preserved. Each lookup scans the
        /// result so far, so the cost is quadratic.
        /// </summary>
        private static List<ContinuingDisclosureSubmissionFileDTO> GetUniqueFileFromCDRecentFilesList(IEnumerable<ContinuingDisclosureSubmissionFileDTO> cdFiles)
        {
            List<ContinuingDisclosureSubmissionFileDTO> uniqueSubmissionFilesList = new List<ContinuingDisclosureSubmissionFileDTO>();

            foreach (var file in cdFiles)
            {
                ContinuingDisclosureSubmissionFileDTO foundUniqueFile = uniqueSubmissionFilesList.Find(ss => ss.SubmissionFile.FileId == file.SubmissionFile.FileId);

                if (foundUniqueFile == null)
                {
                    uniqueSubmissionFilesList.Add(file);
                }
            }

            return uniqueSubmissionFilesList;
        }

        /// <summary>
        /// Instance wrapper around the static GetOSFileToPreview.
        /// </summary>
        public SubmissionFile GetOsFileToPreview(List<SubmissionFile> files)
        {
            return GetOSFileToPreview(files);
        }


        /// <summary>
        /// Evaluates the list of files to return the OS file that would be previewed from the default
        /// print button on the CUSIP9 Details page. It is used to prevent a document conversion roundtrip
        /// on subsequent use of the print button with the same OS file.
        /// Algorithm:
        /// If there is only 1 file and it is an OS, POS or SOS, simply return it. Else
        /// Check for the earliest file by posting date that is not issuer submitted and an OS. Else
        /// Check for the earliest file by posting date that is issuer submitted and an OS. Else
        /// Return the earliest SOS file if any. Else
        /// Return the earliest POS file if any. Else
        /// Return null if none was found based on searching to this point.
        /// </summary>
        public static SubmissionFile GetOSFileToPreview(List<SubmissionFile> files)
        {
            // If only 1 file it will be an OS, otherwise there is a list available in files
            if (files.Count == 1)
            {
                // Each file's Parent must be a Document, as AddFileToFileList sets it. A single
                // file of any other type yields null instead of falling through to the later
                // checks.
                return files.Find(file => ((Document)file.Parent).DocType == "OS" || ((Document)file.Parent).DocType == "POS" || ((Document)file.Parent).DocType == "SOS");
            }

            // OrderBy places files with no posting date before dated ones and keeps input order on
            // ties. An empty list falls through every query and returns null.
            SubmissionFile nonIssuerOsFile = files.OrderBy(file => file.PostingDate).Where(file => !file.IsIssuerSubmitted && ((Document)file.Parent).DocType == "OS").FirstOrDefault();
            if (nonIssuerOsFile != null)
            {
                return nonIssuerOsFile;
            }

            SubmissionFile issuerOsFile = files.OrderBy(file => file.PostingDate).Where(file => file.IsIssuerSubmitted && ((Document)file.Parent).DocType == "OS").FirstOrDefault();
            if (issuerOsFile != null)
            {
                return issuerOsFile;
            }

            SubmissionFile sosFile = files.OrderBy(file => file.PostingDate).Where(file => ((Document)file.Parent).DocType == "SOS").FirstOrDefault();
            if (sosFile != null)
            {
                return sosFile;
            }

            SubmissionFile posFile = files.OrderBy(file => file.PostingDate).Where(file => ((Document)file.Parent).DocType == "POS").FirstOrDefault();
            if (posFile != null)
            {
                return posFile;
            }

            return null;
        }

        /// <summary>
        /// Delegates to the security document DAO, which returns the grouped ImportantDocuments
        /// result.
        /// </summary>
        public ImportantDocuments GetAllDocumentsByCusip(string cusip)
        {
            return _securityDocumentDao.GetAllDocumentsByCusip(cusip);
        }

        /// <summary>
        /// Get the OS documents/files for 529 issue ID.  Post-3.3 only.
        /// </summary>
        public List<Document> GetActive529OsDocuments(string issueId, List<SubmissionFile> files)
        {
            // Primary documents come first, then supplemental ones. The timings are logged at
            // debug level, and the supplemental time is worked out as the elapsed time minus the
            // time already used by the primary query.
            List<Document> documents = new List<Document>();
            Stopwatch sw = Stopwatch.StartNew();

            //Primary
            documents.AddRange(_documentDao.GetPrimaryDocsFor529(issueId));
            _log.DebugFormat("GetPrimaryDocsFor529: {0} sec, {1} rec", sw.Elapsed.TotalSeconds, documents.Count);

            //Supplemental
            double prevTime = sw.Elapsed.TotalSeconds;
            int prevCount = documents.Count;
            documents.AddRange(_documentDao.GetSupplementalDocsFor529(issueId));
            sw.Stop();
            _log.DebugFormat("GetSupplementalDocsFor529: {0} sec, {1} rec", sw.Elapsed.TotalSeconds - prevTime,
                documents.Count - prevCount);

            // Files are attached before NOTCURRENT ones are removed. The removal acts on each
            // document's own SubmissionFiles, so the files argument list is left as it was.
            var documentsWithFiles = MatchDocumentsWithFiles(documents, files);

            // Remove files that are no longer current
            foreach (var file in documentsWithFiles)
            {
                file.SubmissionFiles.RemoveAll(file2 => file2.Status == "NOTCURRENT");
            }


            return documentsWithFiles;
        }

        /// <summary>
        /// Mutates and returns the same list. For each document, the files with a matching
        /// DocumentId are attached newest first; under descending order, files without a posting
        /// date come last. The documents are scanned once per document, so a shared files list can
        /// be matched again by later calls.
        /// </summary>
        public List<Document> MatchDocumentsWithFiles(List<Document> list, List<SubmissionFile> files)
        {
            foreach (var doc in list)
            {
                foreach (var file in files.FindAll(i => i.DocumentId.Equals(doc.DocumentId)).OrderByDescending(f => f.PostingDate))
                {
                    doc.AddSubmissionFile(file, false);
                }
            }
            return list;
        }

        /// <summary>
        /// Loads the archived 529 documents, logs the query time and attaches files without any
        /// status filtering.
        /// </summary>
        public List<Document> GetArchive529Documents(string issueId, List<SubmissionFile> files)
        {
            Stopwatch sw = Stopwatch.StartNew();
            List<Document> documents = _documentDao.GetArchiveDocsFor529(issueId);
            sw.Stop();
            _log.DebugFormat("GetArchiveDocsFor529: {0} sec, {1} rec", sw.Elapsed.TotalSeconds, documents.Count);

            return MatchDocumentsWithFiles(documents, files);
        }

        /// <summary>
        /// Holds the two result lists that Get529DocLists returns together.
        /// </summary>
        public class DocLists
        {
            public List<Document> ActiveDocs { get; set; }
            public List<Document> ArchiveDocs { get; set; }
        }
        
        /// <summary>
        /// A null issue yields two empty lists instead of null.
        /// </summary>
        public DocLists Get529DocLists(Issue issue)
        {
            if (issue == null)
            {
                return new DocLists
                {
                    ActiveDocs = new List<Document>(),
                    ArchiveDocs = new List<Document>()
                };
            }
            var issueId = issue.IssueId;
            Stopwatch sw = Stopwatch.StartNew();
            // Files are fetched once and shared by the active and archive matching below, which
            // saves a second query. The same file objects can end up attached to documents in both
            // lists.
            var files = _submissionFileDao.GetAll529FilesByIssueId(issueId);
            _log.DebugFormat("GetAll529FilesByIssueId: {0} sec, {1} rec", sw.Elapsed.TotalSeconds, files.Count);

            var activeDocs = GetActive529OsDocuments(issueId, files);
            var archiveDocs = GetArchive529Documents(issueId, files);
            sw.Stop();
            // The stopwatch started before the file query, so this total covers the file fetch and
            // both document loads.
            _log.DebugFormat("Get529DocLists total time: {0} sec, {1} rec", sw.Elapsed.TotalSeconds, activeDocs.Count + archiveDocs.Count);
            return new DocLists
            {
                ActiveDocs = activeDocs,
                ArchiveDocs = archiveDocs
            };            
        }
    }
}
