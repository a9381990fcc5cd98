/*
 * Declares one read of the not-underwritten CUSIPs for a transaction id.
 */
using System.Collections.Generic;

namespace NorroRen.Business.DataAccess.DAO
{
    public interface IHistoricalPmSubmissionDao
    {
        List<string> GetNotUnderwrittenCusipsByTransactionId(string transactionId);
    }
}
