/*
 * Reads data for one historical transaction: its issues, and per issue its NIIDS data, syndicate
 * managers and obligors as LEI entities.
 */
using NorroRen.BusinessModel.Model;
using System.Collections.Generic;


namespace NorroRen.Business.DataAccess.DAO
{
    public interface IHistoricalSubmissionDao
    {
        List<Issue> GetSubmissionIssuesByTransactionId(string transactionId);
        G32NiidsIssueData GetIssueNiidsData(string transactionId, string issueId);

        List<LeiEntity> GetSyndicateManagers(string transactionId, string issueId);
        List<LeiEntity> GetObligors(string transactionId, string issueId);
    }
}
