/*
 * Declares a data-access lookup of recent alert notifications for one user between two dates.
 */
using System;
using System.Collections.Generic;
using NorroRen.BusinessModel.Model;

namespace NorroRen.Business.DataAccess.DAO
{
    public interface IAlertNotificationDAO
    {
        List<RecentAlertNotification> GetRecentAlertsForUser(string userId, DateTime earliestDate, DateTime latestDate);
    }
}
