/*
 * Builds one FinancialReportingSubmission from a transaction id.
 */
using NorroRen.BusinessModel.Model.FinancialReporting;

namespace NorroRen.Business.Domain.RegulatoryEvent
{
    public interface IFinancialReportingSubmissionBuilder
    {
        FinancialReportingSubmission BuildSubmissionByTransactionId(string transactionId);
    }
}
