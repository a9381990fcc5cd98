/*
 * Returns AnnualCdStatistics2 rows for a system, a category and a list of years.
 */
using NorroRen.BusinessModel.Model;
using System.Collections.Generic;

namespace NorroRen.Business.Repositories
{
    public interface ICdStatisticsProcessor
    {          
        List<AnnualCdStatistics2> GetCdStatistics(string system, string category, List<int> years);          
    }
}
