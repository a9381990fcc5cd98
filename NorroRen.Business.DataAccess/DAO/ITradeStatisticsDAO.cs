/*
 * Declares trade statistics reads per subsystem and category: daily and period figures over a date
 * range, and the last N dates from a start date.
 */
using System;
using System.Collections.Generic;
using NorroRen.BusinessModel.Model;

namespace NorroRen.Business.DataAccess.DAO
{
    public interface ITradeStatisticsDAO
    {
        List<Statistic> GetDailyStatisticsByCategory(string subSystem, string category, DateTime statStartDate, DateTime statEndDate);
        List<Statistic> GetPeriodStatisticsByCategory(string subSystem, string category, DateTime beginDate, DateTime endDate);
        List<DateTime> GetLastNDates(string subSystem, string category, int numberOfDates, DateTime startDate);
        /// <summary>
        /// excludedCategories defaults to YIELDCURVE, bound at the call site from this interface;
        /// the nullable result may be null.
        /// </summary>
        DateTime? GetLatestStatisticsDate(string subSystem, string excludedCategories = "YIELDCURVE");
    }
}
