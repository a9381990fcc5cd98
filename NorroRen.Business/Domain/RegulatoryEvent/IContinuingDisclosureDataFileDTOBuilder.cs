/*
 * Builds continuing disclosure file DTOs for a cusip, an issue or hash id, or a non-cusip issue
 * id. It returns them grouped by sub type or as submission file lists.
 * GetCdSubTypesFilesFromSubmissionFiles maps the submission file list type into the sub type
 * grouping, and ISecurityDetailsCommon exposes matching methods.
 */
using System.Collections.Generic;
using NorroRen.Business.DataAccess.DTO;

namespace NorroRen.Business.Domain.RegulatoryEvent
{
    public interface IContinuingDisclosureDataFileDTOBuilder
    {
        List<ContinuingDisclosureSubTypeFilesDTO> GetCDSubTypeFileDTOByCusip9(string cusip);

        List<ContinuingDisclosureSubTypeFilesDTO> GetCDSubTypeFileDTOByIssue(string issueOrHashId);

        List<ContinuingDisclosureSubTypeFilesDTO> GetCDSubTypeFileDTOByNonCusipIssue(string issueId);
        List<ContinuingDisclosureSubmissionFileDTO> GetCDSubmissionFileDTOsByCusip(string cusip);

        RecentAFDData GetMostRecentCDForAFD(string cusip);

        /// <summary>
        /// Returns nothing, so any update shows only on the DTOs passed in.
        /// </summary>
        void UpdateConfirmationFlagFileDTO(IEnumerable<ContinuingDisclosureSubmissionFileDTO> submissionFileDTOs);

        /// <summary>
        /// Confirmation is checked per submitter torroto id.
        /// </summary>
        bool IsConfirmedUser(string torrotoId);

        List<ContinuingDisclosureSubTypeFilesDTO> GetCdSubTypesFilesFromSubmissionFiles(List<ContinuingDisclosureSubmissionFileDTO> cdFileDTOs);
    }
}
