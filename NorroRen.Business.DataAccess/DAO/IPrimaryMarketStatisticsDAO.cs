/*
 * Declares one read of primary market statistics details for a given month and year.
 */
using NorroRen.BusinessModel.Model;
using System.Collections.Generic;

namespace NorroRen.Business.DataAccess.DAO
{
    public interface IPrimaryMarketStatisticsDAO
    {
        List<PMStatisticsDetails> GetPrimaryMarketStatistics(int month, int year);
    }
}
