/*
 * Declares three count queries over a date range, returning Emma.Contracts arrays for primary
 * market issues, continuing disclosure events, and those events by state.
 */
using System;
using NorroRen.BusinessModel.Model;
using Emma.Contracts;

namespace NorroRen.Business.DataAccess.DAO
{
    public interface IFactbookDataDao
    {
        Emma.Contracts.PmIssueCount[] GetPmIssueCounts(DateTime beginDate, DateTime endDate);
        Emma.Contracts.CdEventCount[] GetCdEventCounts(DateTime beginDate, DateTime endDate);
        Emma.Contracts.CdEventStateCount[] GetCdEventCountsByState(DateTime beginDate, DateTime endDate);
    }
}
