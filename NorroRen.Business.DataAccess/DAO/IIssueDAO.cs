/*
 * Declares issue reads: issues from the transaction before a given one, NIIDS data for many issue
 * ids, ARD availability for an issue and transaction, 529 plan and MFS search results by state,
 * and one submitted MFS issue.
 */
using System.Collections.Generic;
using NorroRen.BusinessModel.Model;
using NorroRen.Business.DataAccess.DTO;


namespace NorroRen.Business.DataAccess.DAO
{
    public interface IIssueDAO
    {
        List<Issue> GetSubmissionIssuesFromPreviousTransaction(string currentTransactionId);
        List<NiidsIssueData> GetNiidsData(List<string> issueIds);
        ArsVrdoArdAvailability GetHasArd(string issueId, string transactionId);

        List<Plan529OtherMFSSearchResult> GetPlan529IssuesByState(string state);

        List<Plan529OtherMFSSearchResult> GetMFSIssuesByState(string state, string issueType);
        Issue GetSubmittedMFSIssueByIssueId(string issueId);
 

    }
}
