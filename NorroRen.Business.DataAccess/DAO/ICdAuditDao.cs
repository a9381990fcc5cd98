/*
 * Declares one lookup that returns the audit trail modification records for a submission
 * identifier.
 */
using System.Collections.Generic;
using NorroRen.BusinessModel.Model;

namespace NorroRen.Business.DataAccess.DAO
{
    public interface ICdAuditDao
    {
        List<CdAuditTrailModification> GetCdAuditTrailBySubmissionId(string submissionId);
    }
}
