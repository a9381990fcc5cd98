/*
 * Builds one PreSaleSubmission from its submission id.
 */
using NorroRen.BusinessModel.Model;

namespace NorroRen.Business.Domain.RegulatoryEvent
{
    public interface IPreSaleSubmissionBuilder
    {
        PreSaleSubmission BuildSubmissionBySubmissionId(string submissionId);
    }
}
