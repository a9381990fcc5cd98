/*
 * Serves search features for the current account. It builds CSV text from trade search results and
 * wraps the account and saved-data web services for saving, listing, loading and deleting
 * searches, alert groups and export tracking. Most service-backed methods return a JSON-serialized
 * string and catch every exception. Each caught exception is logged to the "Exception" logger and
 * answered with a generic error message instead of being thrown. Limits come from configuration:
 * SavedSearchMaxCount, SearchGroupMaxCusipCount and MaxUniqueCusipExportLimit.
 * GetPreviouslyExportedUniqueCusipList supplies the first argument of
 * SearchExportExceedsAllowedCusipLimit.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Web.UI.WebControls;
using Emma.Config;
using NorroRen.Business.DataAccess.WS;
using NorroRen.BusinessModel.Model;
using NorroRen.BusinessModel.Model.EmmaAccount;
using NorroRen.BusinessModel.Model.Search;
using GatewayContracts.EmmaAccountWS.Model;
using log4net;
using Newtonsoft.Json;

namespace NorroRen.Business.Domain.SearchDomain
{
    public class SavedSearchProcessor : ISavedSearchProcessor
    {
        private const string _errorMessage = "An internal error has occured";

        private readonly IEmmaAccountWS _emmaAccountWs;
        private readonly IMyEmmaDataWS _myEmmaDataWs;
        private readonly ICurrentMyEmmaAccount _currentMyEmmaAccount;
        private readonly IConfiguration _configuration;

        public SavedSearchProcessor(IEmmaAccountWS emmaAccountWs, IMyEmmaDataWS myEmmaDataWs, ICurrentMyEmmaAccount currentMyEmmaAccount, IConfiguration configuration)
        {
            _emmaAccountWs = emmaAccountWs;
            _myEmmaDataWs = myEmmaDataWs;
            _currentMyEmmaAccount = currentMyEmmaAccount;
            _configuration = configuration;
        }

        [ExcludeFromCodeCoverage]
        public SavedSearchProcessor()
            : this(new EmmaAccountWS(), new MyEmmaDataWS(), new CurrentMyEmmaAccount(), Configuration.Instance)
        {   
        }

        public string GetCsv(List<SearchResultTrade> data)
        {
            //Replace interest rate "%" with empty string (if applicable)
            foreach (SearchResultTrade trade in data.Where(t => t.InterestRateText == "%"))
            {
                trade.InterestRateText = string.Empty;
            }

            // The 14 headers line up one-for-one with the 14 fields ToCsv emits, so a column added
            // to one list must be added to the other in the same position.
            var headers = new CsvElement { "Security Id", "Security Description", "Trade Date", "Maturity Date", "Interest Rate", "Price %", "Yield %", "Trade Amt", "Trade Type", "When Issued Indicator", "Brokers Broker Indicator", "Weighted Price Indicator", "LOPT Indicator", "Unable to Validate DP" };

            var head = new System.Text.StringBuilder();
            head.Append(headers.Serialize());

            // Rows are appended after the header in list order. An empty list yields only the
            // header row.
            return data.Aggregate(head, (f, s) => f.Append(ToCsv(s))).ToString();
        }

        public string ToCsv(SearchResultTrade trade)
        {
            var csvElement = new CsvElement { 
                trade.SecurityIdText, 
                trade.SecurityDescriptionText,
                trade.TradeDateTimeText, 
                trade.MaturityDateText, 
                trade.InterestRateText, 
                trade.PriceText,
                trade.YieldText,
                trade.TradeAmountText, 
                trade.TradeTypeText,
                trade.WhenIssuedInd,
                trade.BrokersBrokerInd,
                trade.WeightedPriceInd,
                trade.LOPTInd,
                trade.UnableToValidateInd
            };

            return csvElement.Serialize();
        }

        public string SaveSearch(SavedSearch savedSearch, bool overwrite)
        {
            try
            {
                // Read on every call and passed to the service, which decides whether the insert
                // exceeds it. Parsing failures land in the catch below.
                var savedSearchMaxCount = Convert.ToInt32(_configuration.Properties["SavedSearchMaxCount"]);
                var result = _myEmmaDataWs.InsertSavedSearch(savedSearch, overwrite, savedSearchMaxCount);
                string message;

                // SerializeObject on a string produces a quoted JSON string, so callers receive
                // values such as "success", "already exists" or "max:25" in JSON form.
                switch (result)
                {
                    case SavedSearchInsertStatus.DUPLICATE_RECORD:
                        message = "already exists";
                        break;
                    case SavedSearchInsertStatus.SUCCESS:
                        message = "success";
                        break;
                    // The limit is embedded in the reply. With a limit of 25, a confirmed account
                    // or a merged session gets "max:25", and an unconfirmed one gets "confirm:25"
                    // so the client can prompt for confirmation.
                    case SavedSearchInsertStatus.MAX_EXCEED:
                        // User needs to be confirmed to view saved searches upto the maxsavedsearchcount
                        if (_currentMyEmmaAccount.EmmaAccount.IsConfirmed || _currentMyEmmaAccount.MergedUserHasSession)
                        {
                            message = "max:" + savedSearchMaxCount;
                        }
                        else
                        {
                            message = "confirm:" + savedSearchMaxCount;
                        }
                        break;
                    default:
                        message = "bad internal return";
                        break;
                }

                return JsonConvert.SerializeObject(message);
            }
            catch (Exception ex)
            {
                ILog ehLog = LogManager.GetLogger("Exception");
                ehLog.Error("SavedSearchProcessor.SaveSearch", ex);

                return JsonConvert.SerializeObject(_errorMessage);
            }
        }

        public string GetSavedSearchList()
        {
            try
            {
                // Confirmation is fetched fresh from the account service by id here, whereas
                // SaveSearch reads the cached IsConfirmed flag.
                var emmaAccount = _emmaAccountWs.GetUser(_currentMyEmmaAccount.EmmaAccount.AccountId);

                if ((emmaAccount != null && emmaAccount.IsConfirmed) || _currentMyEmmaAccount.MergedUserHasSession)
                {
                    // Each saved-search name is wrapped as an object with a Name property, so the
                    // JSON is an array like [{"Name":"..."}].
                    var list = from s in _myEmmaDataWs.GetSavedSearchList(_currentMyEmmaAccount.EmmaAccountUserId)
                        select new { Name = s };

                    return JsonConvert.SerializeObject(list);
                }

                // Unconfirmed accounts without a merged session get the "confirm" marker instead
                // of a list.
                return JsonConvert.SerializeObject("confirm");
            }
            catch (Exception ex)
            {
                ILog ehLog = LogManager.GetLogger("Exception");
                ehLog.Error("SavedSearchProcessor.GetSavedSearchList", ex);

                return JsonConvert.SerializeObject(_errorMessage);
            }
        }

        public List<ListItem> GetSearchEligibleAlertGroupsListItems()
        {
            // The group name becomes the item text and the group id its value, including the
            // placeholder's empty id.
            return GetSearchEligibleAlertGroups().Select(i => new ListItem(i.GroupName, i.GroupID)).ToList();
        }

        public string GetSearchEligibleAlertGroupsJsonString()
        {
            return JsonConvert.SerializeObject(GetSearchEligibleAlertGroups());
        }

        public List<AlertDetails> GetSearchEligibleAlertGroups()
        {
            // Unlike the other methods, this one has no try/catch, so a missing or non-numeric
            // setting or a service failure propagates to the caller.
            int groupCusipMaxCount = int.Parse(_configuration.Properties["SearchGroupMaxCusipCount", true]);

            List<AlertDetails> groups = new List<AlertDetails>()
            { 
                new AlertDetails() 
                { 
                    // The empty-id placeholder always comes first. The limit is shown with
                    // thousands separators, so 1000 appears as "1,000".
                    GroupID = string.Empty,
                    GroupName = string.Format("Select a Group ({0} CUSIPs Max.)", groupCusipMaxCount.ToString("#,##0"))
                }
            };

            // Without a user id, only the placeholder is returned and no service call is made.
            if (!string.IsNullOrEmpty(_currentMyEmmaAccount.EmmaAccountUserId))
            {
                List<AlertRegistration> cusipAlerts = _myEmmaDataWs.GetCusipAlerts(_currentMyEmmaAccount.EmmaAccountUserId); 
                    
                // Alerts for individual CUSIPs are left out. The rest are grouped by id, each
                // group taking its name from its first alert and its count from the number of
                // alerts.
                List<AlertDetails> otherGroups =
                    cusipAlerts.Where(alert => alert.GroupId != AlertRegistration.GROUPIDFORINDIVIDUALCUSIP)
                    .GroupBy(alert => alert.GroupId).Select(cusipGroup =>
                        new AlertDetails()
                        {
                            GroupID = cusipGroup.Key,
                            GroupName = cusipGroup.First().GroupName,
                            GroupCusipCount = cusipGroup.Count()
                        }).ToList();

                // Groups larger than the limit are dropped. With a limit of 1000, a group of 1200
                // alerts does not appear; one of exactly 1000 does.
                List<AlertDetails> groupsToDisplay = otherGroups.FindAll(g => g.GroupCusipCount <= groupCusipMaxCount);

                groups.AddRange(groupsToDisplay);
            }

            return groups;
        }

        public string GetSavedSearch(string searchName)
        {
            try
            {
                var validation = _myEmmaDataWs.GetSavedSearch(_currentMyEmmaAccount.EmmaAccountUserId, searchName);
                
                // Whatever object the service returns is serialized as-is for the client.
                return JsonConvert.SerializeObject(validation);
            }
            catch (Exception ex)
            {
                ILog ehLog = LogManager.GetLogger("Exception");
                ehLog.Error("SavedSearchProcessor.GetSavedSearch", ex);

                return JsonConvert.SerializeObject(_errorMessage);
            }
        }

        public string DeleteSavedSearch(string searchName)
        {
            try
            {
                // The deletion is recorded with the "EMMA" source label and the server's local
                // time.
                _myEmmaDataWs.DeleteSavedSearch(_currentMyEmmaAccount.EmmaAccountUserId, searchName, "EMMA", DateTime.Now);

                return JsonConvert.SerializeObject("success");
            }
            catch (Exception ex)
            {
                ILog ehLog = LogManager.GetLogger("Exception");
                ehLog.Error("SavedSearchProcessor.SaveSearch", ex);

                return JsonConvert.SerializeObject(_errorMessage);
            }
        }

        public string SaveSearchExport(SearchExport export)
        {
            try
            {
                _myEmmaDataWs.SaveSearchExport(export);

                return JsonConvert.SerializeObject("success");
            }
            catch (Exception ex)
            {
                ILog ehLog = LogManager.GetLogger("Exception");
                ehLog.Error("SavedSearchProcessor.SaveSearch", ex);

                return JsonConvert.SerializeObject(_errorMessage);
            }
        }

        public List<string> GetPreviouslyExportedUniqueCusipList(DateTime queryDate)
        {
            return _myEmmaDataWs.GetPreviouslyExportedUniqueCusipList(_currentMyEmmaAccount.EmmaAccountUserId, queryDate);
        }

        public bool SearchExportExceedsAllowedCusipLimit(List<string> previouslyExportedCusips, List<string> newCusipsForExport)
        {
            var cusipsExportedAndNew = new List<string>();

            cusipsExportedAndNew.AddRange(previouslyExportedCusips);
            cusipsExportedAndNew.AddRange(newCusipsForExport);

            //disinct list must be less than or equal max cusip export limit to allow user to export
            return cusipsExportedAndNew.Distinct().Count() > _configuration.Properties.GetValue<int>("MaxUniqueCusipExportLimit", 500);
        }
    }
}
