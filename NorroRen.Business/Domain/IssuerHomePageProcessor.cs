using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using NorroRen.Business.DataAccess.DAO;
using NorroRen.Business.DataAccess.DTO;
using NorroRen.Business.Utility;
using NorroRen.BusinessModel.Model.Search;
using Emma.Config;

namespace NorroRen.Business.Domain
{
    /// <summary>
    /// Class for performing the business process for the Issuer Home Page functionality.
    /// </summary>
    public class IssuerHomePageProcessor : IIssuerHomePageProcessor
    {
        private readonly IIssuerHomePageDAO _issuerHomePageDao;
        private readonly IGatewayDataMerger _gatewayDataMerger;
        private readonly IConfiguration _configuration;
        private readonly IFeatureSetSwitch _featureSetSwitch;
        private readonly IDsaSearchPpDao _dsaSearchPpDao;

        /// <summary>
        /// Null means no override is set, so Today falls back to the system date on every read;
        /// assigning a value pins the date used for the maturity check.
        /// </summary>
        private DateTime? _today = null;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="issuerHomePageDao"></param>
        /// <param name="gatewayDataMerger"></param>
        /// <param name="configuration"></param>
        /// <param name="dsaSearchPpDao"></param>
        /// <param name="featureSetSwitch"></param>
        public IssuerHomePageProcessor(IIssuerHomePageDAO issuerHomePageDao, IGatewayDataMerger gatewayDataMerger,
            IConfiguration configuration, IDsaSearchPpDao dsaSearchPpDao, IFeatureSetSwitch featureSetSwitch)
        {
            _issuerHomePageDao = issuerHomePageDao;
            _gatewayDataMerger = gatewayDataMerger;
            _configuration = configuration;
            _dsaSearchPpDao = dsaSearchPpDao;
            _featureSetSwitch = featureSetSwitch;
        }


        /// <summary>
        /// Constructor
        /// </summary>
        [ExcludeFromCodeCoverage]
        public IssuerHomePageProcessor()
            : this(new IssuerHomePageDAO(), new GatewayDataMerger(), Configuration.Instance, new DsaSearchPpDao(), new FeatureSetSwitch())
        {
        }

        /// <summary>
        /// The date to use for determining if an Issue has matured.
        /// </summary>
        public DateTime Today
        {
            get { return _today ?? DateTime.Today; }
            set { _today = value; }
        }

        /// <summary>
        /// Gets the state issuers from the data layer.
        /// </summary>
        /// <param name="state"></param>
        /// <returns></returns>
        public List<StateIssuer> GetStateIssuers(string state)
        {
            var list = _issuerHomePageDao.GetStateIssuers(state);

            // Only "M" issuers with no stored name are sent to the gateway, so names already held
            // in the data layer are never overwritten.
            var itemsToMerge = list.Where(i => i.IdType == "M" && String.IsNullOrEmpty(i.IssuerName)).ToList();

            _gatewayDataMerger.MergeOrganizationName(itemsToMerge, i => i.MSRBID, (i, nm) => i.IssuerName = nm);

            // Upper-casing runs after the merge so gateway-supplied names come out in the same
            // case as stored ones; null or empty names are left as they are.
            list.ForEach(w =>
            {
                if (!String.IsNullOrEmpty(w.IssuerName)) w.IssuerName = w.IssuerName.ToUpper();
            });

            return list;
        }

        /// <summary>
        /// Determines if the given issuer exists and has contact information.
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public bool IssuerContactExists(string id)
        {
            var issuerContact = _issuerHomePageDao.GetIssuerContact(id);

            return issuerContact != null;
        }

        /// <summary>
        /// Gets the contact information for the given issuer.
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public IssuerContact GetIssuerContact(string id, string type)
        {
            // A "G" issuer is read by a separate lookup and gets no ManagedBy merge; every other
            // type goes through the contact lookup.
            if (type == "G")
            {
                return _issuerHomePageDao.GetIHomeIssuer(id);
            }

            var contact = _issuerHomePageDao.GetIssuerContact(id);

            if (contact != null)
            {
                contact.ManagedBy = _gatewayDataMerger.GetOrganizationName(contact.TorrotoId);
            }

            // An unknown issuer yields an empty contact rather than null, so callers can bind it
            // without a null check.
            return contact ?? new IssuerContact();
        }

        /// <summary>
        /// Gets the list of URLs for a given issuer
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public List<IssuerUrl> GetIssuerUrls(string id, string type)
        {
            // Only "M" issuers have URLs; any other type gets an empty list, not null.
            return type == "M" ? _issuerHomePageDao.GetIssuerUrls(id) : new List<IssuerUrl>();
        }

        /// <summary>
        /// Gets the list of URLs for a given issuer
        /// </summary>
        /// <param name="cusip9"></param>
        /// <returns></returns>
        public List<IssuerUrl> GetIssuerUrlsByCusip9(string cusip9)
        {
            return _issuerHomePageDao.GetIssuerUrlsByCusip9(cusip9);
        }


        /// <summary>
        /// For an Advanced Refunding Event, Issues have been refunded by the Issuer
        /// </summary>
        /// <param name="id"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        public List<IssuerRefunding> GetRefundings(string id, string type)
        {
            return _issuerHomePageDao.GetIssuerRefundings(id, type);
        }

        /// <summary>
        /// Get all the issues for the given issuer.
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public List<IssuerIssue> GetIssues(string id, string type)
        {
            var issues = _dsaSearchPpDao.GetIssuerIssues(id, type);

            // An issue counts as matured when its latest maturity date is on or before Today; with
            // no maturity date it is always "N".
            issues.ForEach(i => { i.IssueMaturedInd = i.MaxMaturityDate.HasValue && (i.MaxMaturityDate.Value <= Today) ? "Y" : "N"; });

            return issues;
        }

        /// <summary>
        /// Gets the trades for the given issuer.
        /// Either use the given issuer or the specific start and end date.  If no dates are supplied then defaults are used.
        /// </summary>
        /// <param name="id"></param>
        /// <param name="type"></param>
        /// <param name="fromDate"></param>
        /// <param name="toDate"></param>
        /// <returns></returns>
        public TradeResults GetTrades(string id, string type, DateTime? fromDate, DateTime? toDate)
        {
            // A missing date on either side drops both supplied dates and uses a window ending on
            // the issuer's last trade date.
            if (fromDate == null || toDate == null)
            {
                toDate = _issuerHomePageDao.GetIssuerLastTradeDate(id, type);

                // With no trade on record there is no window to compute, so null dates and an
                // empty trade list are returned.
                if (toDate == null)
                {
                    return new TradeResults
                    {
                        FromDate = null,
                        ToDate = null,
                        TradeData = new List<SearchResultTrade>()
                    };
                }

                // we want the last trade date from the days given.
                fromDate = toDate.Value.AddDays(-NumberOfTradeDays() + 1);
            }

            var trades = _issuerHomePageDao.GetTrades(id, type, fromDate.Value, toDate.Value);
            // The CUSIP in each trade row is replaced by its encrypted form before the results
            // leave this class.
            trades.ForEach(d =>
            {
                d.SecurityIdText = CusipNumberEncryptor.EncryptCusip(d.SecurityIdText);
            });

            return new TradeResults
            {
                FromDate = fromDate,
                ToDate = toDate,
                TradeData = trades
            };
        }

        /// <summary>
        /// Gets the official statements for the given issuer.
        /// </summary>
        /// <param name="id"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        public List<IssuerDocument> GetOS(string id, string type)
        {
            return _issuerHomePageDao.GetIssuerOS(id, type);
        }

        /// <summary>
        /// Gets the financial continuing disclosures for the given issuer.
        /// </summary>
        /// <param name="id"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        public List<IssuerDocument> GetFinancialCDs(string id, string type)
        {
            // Ordering by posting date before grouping keeps, for each submission, only the
            // earliest posted file.
            return _issuerHomePageDao.GetIssuerCDsFinancial(id, type, NumberOfCDDays())
                .OrderBy(f => f.FilePostingDate).GroupBy(d => d.SubmissionId).Select(g => g.First()).ToList();
        }

        /// <summary>
        /// Gets the event continuing disclosures for the given issuer.
        /// </summary>
        /// <param name="id"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        public List<IssuerDocument> GetEventCDs(string id, string type)
        {
            // Same rule as the financial disclosures: one row per submission, the earliest posted
            // file.
            return _issuerHomePageDao.GetIssuerCDsEvent(id, type, NumberOfCDDays())
                .OrderBy(f => f.FilePostingDate).GroupBy(d => d.SubmissionId).Select(g => g.First()).ToList();
        }

        /// <summary>
        /// Gets the ABS continuing disclosures for the given issuer.
        /// </summary>
        /// <param name="id"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        public List<IssuerDocument> GetABSCDs(string id, string type)
        {
            // Same rule as the other disclosure lists: one row per submission, the earliest posted
            // file.
            return _issuerHomePageDao.GetIssuerCDsABS(id, type, NumberOfCDDays())
                .OrderBy(f => f.FilePostingDate).GroupBy(d => d.SubmissionId).Select(g => g.First()).ToList();
        }

        /// <summary>
        /// Uses the same CD day window as GetABSCDs so the flag agrees with that list.
        /// </summary>
        public bool HasABSCds(string id, string type)
        {
            return _issuerHomePageDao.HasIssuerCDsABS(id, type, NumberOfCDDays());
        }

        /// <summary>
        /// Gets the state name for the given state.
        /// If the state name cannot be retrieved the abbreviation is returned.
        /// </summary>
        /// <param name="state"></param>
        /// <returns></returns>
        public string GetCommonStateName(string state)
        {
            var name = _issuerHomePageDao.GetCommonStateName(state);

            // A null or empty name falls back to the abbreviation passed in.
            return !String.IsNullOrEmpty(name) ? name : state;
        }

        /// <summary>
        /// Gets the number of trade days to include in the trade query.
        /// </summary>
        /// <returns></returns>
        public int NumberOfTradeDays()
        {
            // int.Parse throws when the setting is missing or not a whole number; GetTrades
            // depends on it whenever a date is not supplied.
            return int.Parse(_configuration.Properties["IhpTradeNumDays"]);
        }

        /// <summary>
        /// Gets the number of CD days to include in the cd queries.
        /// </summary>
        /// <returns></returns>
        public int NumberOfCDDays()
        {
            // int.Parse throws when the setting is missing or not a whole number; all disclosure
            // queries depend on it.
            return int.Parse(_configuration.Properties["IhpCDNumDays"]);
        }

        /// <summary>
        /// Gets the pre-sales for the given issuer.
        /// </summary>
        /// <param name="id"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        public List<IssuerPresale> GetPS(string id, string type)
        {
            // Pre-sales are only looked up for "M" issuers that have a contact; all other cases
            // return an empty list.
            if (type == "M") //If the IssuerTorrotoId is supplied
            {
                var contact = _issuerHomePageDao.GetIssuerContact(id);
                if (contact == null)
                {
                    return new List<IssuerPresale>();
                }

                // While the "CDAgentSubmit" feature is enabled, pre-sales are shown whatever the
                // contact's DisplayPresale setting is.
                if (_featureSetSwitch.IsEnabled("CDAgentSubmit"))
                {
                    return _issuerHomePageDao.GetPS(contact.TorrotoId);
                }

                if (contact.DisplayPresale)
                {
                    return _issuerHomePageDao.GetPS(contact.TorrotoId);
                }
            }

            return new List<IssuerPresale>();
        }

        /// <summary>
        /// Gets the homepage issuer for a given CUSIP 9
        /// </summary>
        /// <param name="cusip9"></param>
        /// <returns></returns>
        public List<IHomeIssuer> GetIssuerHomepagesByC9(string cusip9)
        {
            var list = _issuerHomePageDao.GetIssuerHomepagesByC9(cusip9);

            return UpdateIHomeIssuerName(list);
        }

        /// <summary>
        /// Gets the homepage issuer for a given CUSIP 6
        /// </summary>
        /// <param name="cusip6"></param>
        /// <returns></returns>
        public List<IHomeIssuer> GetIssuerHomepagesByCusip6(string cusip6)
        {
            var list = _issuerHomePageDao.GetIssuerHomepagesByC6(cusip6);

            return UpdateIHomeIssuerName(list);
        }

        /// <summary>
        /// Gets the homepage issuer for a given issue.
        /// </summary>
        /// <param name="issueHash"></param>
        /// <param name="issueId"></param>
        /// <param name="transactionId"></param>
        /// <returns></returns>
        public List<IHomeIssuer> GetIssuerHomepagesByIssue(string issueHash, string issueId, string transactionId)
        {
            var list = _issuerHomePageDao.GetIssuerHomepagesByIssue(issueHash, issueId, transactionId);

            return UpdateIHomeIssuerName(list);
        }

        /// <summary>
        /// Gets the homepage issuer for a given submission id.
        /// </summary>
        /// <param name="submissionId"></param>
        /// <returns></returns>
        public List<IHomeIssuer> GetIssuerHomepagesBySubm(string submissionId)
        {
            var list = _issuerHomePageDao.GetIssuerHomepagesBySubm(submissionId);

            return UpdateIHomeIssuerName(list);
        }

        /// <summary>
        /// Using the gateway, updates the Issuer Name for the list of homepage issuers given
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        public List<IHomeIssuer> UpdateIHomeIssuerName(List<IHomeIssuer> list)
        {
            // Same merge rule as GetStateIssuers, keyed by TorrotoId: fill only missing "M"
            // names, then upper-case every non-empty name.
            var itemsToMerge = list.Where(i => i.IdType == "M" && String.IsNullOrEmpty(i.IssuerName)).ToList();

            _gatewayDataMerger.MergeOrganizationName(itemsToMerge, i => i.TorrotoId, (i, nm) => i.IssuerName = nm);

            list.ForEach(w => { if (!String.IsNullOrEmpty(w.IssuerName)) w.IssuerName = w.IssuerName.ToUpper(); });

            return list;
        }
    }
}
