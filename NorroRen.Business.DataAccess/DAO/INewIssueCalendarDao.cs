/*
 * Declares parameterless calendar reads returning CalendarSeries sequences: recent G32 series, and
 * four further sets split into upcoming competitive, upcoming negotiated, recently sold and all.
 */
using System.Collections.Generic;
using NorroRen.BusinessModel.Model;


namespace NorroRen.Business.DataAccess.DAO
{
    using SecurityMaster.Contracts.Nic;

    public interface INewIssueCalendarDao
    {
        IEnumerable<CalendarSeries> GetRecentG32SeriesInformation();
        IEnumerable<CalendarSeries> GetUpcomingCompetitiveIpreoSeriesInformation();
        IEnumerable<CalendarSeries> GetUpcomingNegotiatedIpreoSeriesInformation();
        
        IEnumerable<CalendarSeries> GetRecentlySoldIpreoSeriesInformation();

        IEnumerable<CalendarSeries> GetAllIpreoSeriesInformation();
    }
}
