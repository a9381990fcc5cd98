/*
 * Defines one statistics query filtered by subsystem, category and a list of years.
 */
using System.Collections.Generic;

namespace NorroRen.Business.DataAccess.DAO
{
    public interface ICdStatisticsDao
    {
        List<CdStatSummary2> GetCdStatisticsData(string subSystem, string category, List<int> years);
    }
}
