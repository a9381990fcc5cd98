/*
 * Declares contact reads for a transaction: all submission contacts, and the submitter record from
 * the transaction table.
 */
using System.Collections.Generic;
using NorroRen.BusinessModel.Model;


namespace NorroRen.Business.DataAccess.DAO
{
    public interface ISubmissionContactDAO
    {
        List<SubmissionContact> GetSubmissionContacts(string transactionId);

        SubmissionContact GetSubmitterContactRecordFromTransactionTable(string transactionId);
    }
}
