/*
 * Groups three continuing disclosure reads: the securities for a submission identifier, the
 * submission record itself, and the full category list.
 */
using NorroRen.BusinessModel.Model;
using System.Collections.Generic;

namespace NorroRen.Business.DataAccess.DAO
{
    public interface IContinuingDisclosureSubmissionDAO
    {
        List<Security> GetContinuingDisclosureCusipsBySubmissionId(string submissionId);
        List<ContinuingDisclosureData> GetAllDisclosureCategories();
        ContinuingDisclosureSubmission GetSubmissionBySubmissionId(string submissionId);
    }
}
