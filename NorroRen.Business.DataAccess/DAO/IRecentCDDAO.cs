/*
 * Declares recent continuing disclosure searches: five take a CDSearchCriteriaForm and differ by
 * which criteria drive them, namely dates with CUSIP or state, dates alone, issuer name or issue
 * description, and two FRS variants.
 */
using System;
using NorroRen.BusinessModel.Model;
using NorroRen.BusinessModel.Model.Search;
using System.Collections.Generic;

namespace NorroRen.Business.DataAccess.DAO
{
    public interface IRecentCDDAO
    {
        List<RecentCDInformation> GetCDsByDatesAndCusipOrState(CDSearchCriteriaForm searchCriteria);
        List<RecentCDInformation> GetCDSByDatesOnly(CDSearchCriteriaForm searchCriteria);
        List<RecentCDInformation> GetCDsByIssuerNameOrIssueDescription(CDSearchCriteriaForm searchCriteria);
        List<RecentCDInformation> GetFRSByDatesOnly(CDSearchCriteriaForm searchCriteria);
        List<RecentCDInformation> GetFRSByIssuerName(CDSearchCriteriaForm searchCriteria);
        /// <summary>
        /// Takes plain nullable start and end dates instead of a form, and either may be null.
        /// </summary>
        List<RecentCDInformation> GetDisclosuresByDateRange(Nullable<DateTime> sDate, Nullable<DateTime> eDate);
    }
}
