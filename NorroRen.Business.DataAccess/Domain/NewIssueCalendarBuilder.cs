/*
 * Builds new-issue calendar responses from the calendar DAO. The recently sold list combines G32
 * series with Ipreo recently sold series, dropping any Ipreo series that shares a CUSIP with a G32
 * series. Before the list is built, each G32 series takes its ESG certificate type from the Ipreo
 * series data by CUSIP. Upcoming competitive and negotiated requests each fill only their own list
 * and leave the other lists null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Emma.Config;
using NorroRen.Business.DataAccess.DAO;
using NorroRen.Business.Utility;
using log4net;
using SecurityMaster.Contracts.Nic;
using StackExchange.Profiling;

namespace NorroRen.Business.DataAccess.Domain
{
    public class NewIssueCalendarBuilder : INewIssueCalendarBuilder
    {
        private DateRange _targetDateRange { get; set; }
        private readonly INewIssueCalendarDao _nicDao;
        private IFeatureSetSwitch _featureSetSwitch;

        public const string EsgTypeSeeOs = "See Official Statement";

        [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
        public NewIssueCalendarBuilder()
            : this(new NewIssueCalendarDao(),
                   new FeatureSetSwitch(),
                   () => TimePeriodUtil.GetRangeForTimePeriod(TimePeriod.PAST_ONE_WEEK))
        {
            /* this constructor is only used when dependency injection is unavailable. */
        }

        /// <summary>
        /// The date-range delegate is called once here, so the range is fixed for this instance's
        /// lifetime.
        /// </summary>
        public NewIssueCalendarBuilder(INewIssueCalendarDao nicDao,
                                       IFeatureSetSwitch featureSetSwitch,
                                       Func<DateRange> getTargetDateRange)
        {
            _targetDateRange = getTargetDateRange();
            _nicDao = nicDao;
            _featureSetSwitch = featureSetSwitch;
        }

        public NewIssueCalendarSeriesResponse GetNewIssueRecentlySoldInformation()
        {
            var g32Results = _nicDao.GetRecentG32SeriesInformation();
            var ipreoRecentlySoldResults = _nicDao.GetRecentlySoldIpreoSeriesInformation();

            // Distinct is required because ToDictionary throws on a duplicate key. The dictionary
            // acts as a set for fast CUSIP lookups.
            var allG32Cusip9s = g32Results
                .SelectMany(g32 => g32.Cusip9s)
                .Distinct()
                .ToDictionary(cusip9 => cusip9, cusip9 => cusip9);

            // An Ipreo series is kept only if none of its CUSIPs appears in any G32 series, so one
            // sale is not listed twice.
            var ipreoRecentlySoldWithoutDuplicateG32 = ipreoRecentlySoldResults.Where(ipreo => !ipreo.Cusip9s.Any(allG32Cusip9s.ContainsKey));

            var allIpreoIssues = _nicDao.GetAllIpreoSeriesInformation();
            using (MiniProfiler.Current.Step("Timing GetNewIssueRecentlySoldInformation ESGMerge"))
            {
                MergeEsgAndUpdateG32Cache(g32Results, allIpreoIssues);
            }
            var resultDto = new NewIssueCalendarSeriesResponse
            {
                Competitive = null,
                Negotiated = null,
                RecentlySold = g32Results.Union(ipreoRecentlySoldWithoutDuplicateG32).OrderBy(dto => dto.TimeOfSale).ToList()
            };

            return resultDto; 
        }

        /// <summary>
        /// Sets each G32 series' ESG type from its CUSIPs. The type is first reset to empty; the
        /// first CUSIP found sets it. A found CUSIP with a different type switches it to "See
        /// Official Statement" and stops the scan. Example: A and B are "Green" and C is not found,
        /// so the result is See Official Statement. If A is "Green" and B is "Social", the result
        /// is the same. If no CUSIP is found, the type stays empty. An empty type followed by
        /// "Green" also counts as a conflict.
        /// </summary>
        void MergeEsgAndUpdateG32Cache(IEnumerable<CalendarSeries> g32Issues, IEnumerable<CalendarSeries> allIpreoIssues)
        {
            var cusipEsg = GetCusipEsgDict(allIpreoIssues);
            foreach (var currentG32Issue in g32Issues)
            {
                currentG32Issue.EsgCertificateType = string.Empty;
                var initialized = false;
                var foundMissingCusip = false;
                foreach (var cusipToSearch in currentG32Issue.Cusip9s)
                {
                    if (cusipEsg.ContainsKey(cusipToSearch)) { 
                        if (!initialized || (cusipEsg[cusipToSearch] == currentG32Issue.EsgCertificateType)) {
                            currentG32Issue.EsgCertificateType = cusipEsg[cusipToSearch];
                            initialized = true;
                        }
                        else { 
                            currentG32Issue.EsgCertificateType = EsgTypeSeeOs;
                            break; 
                        }
                    } else {
                        foundMissingCusip = true;
                    }
                }
                // A mix of found and unfound CUSIPs also means See Official Statement, but only
                // when the found ones carry a non-empty type. An empty type with missing CUSIPs
                // stays empty.
                if(currentG32Issue.EsgCertificateType != EsgTypeSeeOs)
                {
                    if (initialized)
                    {
                        if (foundMissingCusip && !string.IsNullOrEmpty(currentG32Issue.EsgCertificateType))
                        {
                            currentG32Issue.EsgCertificateType = EsgTypeSeeOs;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Maps each CUSIP to the ESG type of the first series, in input order, that lists it;
        /// later series cannot overwrite it. A null or empty type is stored as an empty string. The
        /// filter is evaluated before the inner loop, so a CUSIP repeated within one series is
        /// written twice; the indexer rather than Add keeps that from throwing.
        /// </summary>
        public Dictionary<string, string> GetCusipEsgDict(IEnumerable<CalendarSeries> allIpreoIssues)
        {
            var cusipEsg = new Dictionary<string, string>();
            foreach(var series in allIpreoIssues)
            {
                var cusip9s = series.Cusip9s.ToList();
                foreach(var cusip9 in cusip9s.FindAll(i => !cusipEsg.ContainsKey(i)))
                {
                    cusipEsg[cusip9] = string.IsNullOrEmpty(series.EsgCertificateType) ? string.Empty : series.EsgCertificateType;
                }
            }
            return cusipEsg;
        }

        /// <summary>
        /// Only Competitive is filled; ToList materialises the DAO results.
        /// </summary>
        public NewIssueCalendarSeriesResponse GetNewIssueUpcomingCompetitiveInformation()
        {
            var ipreoResults = _nicDao.GetUpcomingCompetitiveIpreoSeriesInformation();

            var resultDto = new NewIssueCalendarSeriesResponse
            {
                Competitive = ipreoResults.ToList(),
                Negotiated = null,
                RecentlySold = null
            };

            return resultDto;
        }

        public NewIssueCalendarSeriesResponse GetNewIssueUpcomingNegotiatedInformation()
        {
            var ipreoResults = _nicDao.GetUpcomingNegotiatedIpreoSeriesInformation();

            var resultDto = new NewIssueCalendarSeriesResponse
            {
                Competitive = null,
                Negotiated = ipreoResults.ToList(),
                RecentlySold = null,
            };

            return resultDto;
        }
    }
}
