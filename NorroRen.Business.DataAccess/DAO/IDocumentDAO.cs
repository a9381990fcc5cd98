/*
 * Provides raw document reads returning Document lists, keyed by CUSIP, by issue identifier, or by
 * an issue and transaction identifier pair. Active reads cover ARD and continuing disclosure
 * documents, archived reads cover official statement, ARD and continuing disclosure documents, and
 * 529 issues get their own primary, supplemental and archive reads.
 */
using System.Collections.Generic;
using NorroRen.BusinessModel.Model;

namespace NorroRen.Business.DataAccess.DAO
{
    public interface IDocumentDAO
    {
        List<Document> GetDocumentsByCusip(string cusip);
        List<Document> GetActiveARDDocumentsByCusip(string cusip);
        List<Document> GetActiveCDDocumentsByCusip(string cusip);
        /// <summary>
        /// Two archived 529 and MSF reads share one signature, this V2 form and the one below.
        /// </summary>
        List<Document> GetArchived529MSFDocumentsByIssueIdV2(string issueId);
        List<Document> GetArchived529MSFDocumentsByIssueId(string issueId);
        List<Document> GetArchivedOSDocumentsByIssueIDAndTransactionID(string issueId, string transactionId);
        List<Document> GetArchivedARDDocumentsByIssueIDAndTransactionID(string issueId, string transactionId);
        /// <summary>
        /// Archived continuing disclosure reads take an issue hash, issue id and transaction id
        /// together.
        /// </summary>
        List<Document> GetArchivedCDDocumentsByIssue(string issueHashId, string issueId, string transactionId);
        List<Document> GetArchivedOSDocumentsByCusip(string cusip);
        List<Document> GetArchivedARDDocumentsByCusip(string cusip);
        List<Document> GetPrimaryDocsFor529(string issueId);
        List<Document> GetSupplementalDocsFor529(string issueId);
        List<Document> GetArchiveDocsFor529(string issueId);
    }
}
