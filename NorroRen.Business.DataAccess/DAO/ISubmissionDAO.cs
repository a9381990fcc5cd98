/*
 * Declares reads of the issues in a transaction and of one submission by submission id.
 */
using System.Collections.Generic;
using NorroRen.BusinessModel.Model;


namespace NorroRen.Business.DataAccess.DAO
{
    public interface ISubmissionDAO
    {
        List<Issue> GetSubmissionIssuesByTransactionId(string transactionId);
        Submission GetSubmissionBySubmissionId(string submissionId);
    }
}
