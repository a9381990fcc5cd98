/*
 * Declares one read of the short submission for a transaction id.
 */
using NorroRen.BusinessModel.Model;

namespace NorroRen.Business.DataAccess.DAO
{
    public interface IShortSubmissionDAO
    {
        ShortSubmission GetShortSubmissionByTransactionId(string transactionId);
    }
}
