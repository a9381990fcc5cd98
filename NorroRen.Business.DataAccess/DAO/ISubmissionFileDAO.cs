/*
 * Declares file reads: continuing disclosure file DTOs by an issue id or hash id passed in one
 * string, or by CUSIP, and all 529 files for an issue.
 */
using System.Collections.Generic;
using NorroRen.BusinessModel.Model;
using NorroRen.Business.DataAccess.DTO;

namespace NorroRen.Business.DataAccess.DAO
{
    public interface ISubmissionFileDAO
    {
        List<ContinuingDisclosureSubmissionFileDTO> GetCDSubmissionFileDTOListByIssue(string issueIdOrHashId);
        List<ContinuingDisclosureSubmissionFileDTO> GetCDSubmissionFileDTOsByCusip(string cusip);
        List<SubmissionFile> GetAll529FilesByIssueId(string issueId);
    }
}
