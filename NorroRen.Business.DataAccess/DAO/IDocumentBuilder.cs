/*
 * Assembles documents for a security or issue: active, archived and continuing disclosure lists by
 * CUSIP, issue identifiers or an Issue, and conversion of Document lists into SubmissionFile
 * lists. GetOsFileToPreview picks one file from such a list, and
 * GetMostRecentCDFileListByDisclosureType narrows continuing disclosure file DTOs to one
 * disclosure type.
 */
using System.Collections.Generic;
using NorroRen.BusinessModel.Model;

namespace NorroRen.Business.DataAccess.DAO
{
    using NorroRen.Business.DataAccess.DTO;

    public interface IDocumentBuilder
    {
        ImportantDocuments GetAllDocumentsByCusip(string cusip);
        List<Document> GetActiveOSDocumentsByCusip(string cusip);
        List<Document> GetAllActiveCusip9DocumentsByCusip(string validatedCusip);
        List<Document> GetActiveARRefundedDocumentByCusip(string cusip);
        List<Document> GetActiveCDDocumentsByCusip(string cusip);
        List<Document> GetAllArchivedDocumentsByIssueIdAndTransactionId(string issueId, string transactionId);
        List<Document> GetAllArchivedDocumentsByIssueHashId(string issueHashId);
        List<Document> GetAllArchivedDocumentsByIssueType(Issue issue);
        List<Document> GetAllArchived529OrMSFDocumentsByIssueId(string issueId);
        SubmissionFile GetOsFileToPreview(List<SubmissionFile> files);
        List<Document> GetActiveOSDocumentsByIssueType(Issue issue);
        /// <summary>
        /// removeDuplicateFileIds defaults to true, and C# takes a default from the static type at
        /// the call site, so calls through this interface get true whatever default an
        /// implementation declares.
        /// </summary>
        List<SubmissionFile> BuildSubmissionFileListFromDocumentList(List<Document> documents, bool filteroutArchivedFiles, bool removeDuplicateFileIds = true);
        List<Document> GetARDDocumentListByIssueIDAndTransactionID(string issueId, string transactionId);
        /// <summary>
        /// Same parameters and default as BuildSubmissionFileListFromDocumentList.
        /// </summary>
        List<SubmissionFile> BuildSubmissionFilesFromDocuments(List<Document> documents, bool filteroutArchivedFiles, bool removeDuplicateFileIds = true);
        List<ContinuingDisclosureSubmissionFileDTO> GetMostRecentCDFileListByDisclosureType(List<ContinuingDisclosureSubmissionFileDTO> ardFiles, ContinuingDisclosureType disclosureType);
        List<Document> GetActiveOSDocumentsByIssueTypeWithArchivedFiles(Issue issue);
    }
}
