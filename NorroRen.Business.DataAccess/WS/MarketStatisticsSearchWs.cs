/*
 * WCF client for the market statistics search service. It returns most-active rankings of
 * securities and issuers by number of trades or by par amount, and per-state par-amount rankings
 * split into primary and secondary. Each method passes the same TradeStatisticsSearchCriteria type
 * straight to Channel and returns the service's list. Nothing is caught, so faults reach the
 * caller.
 */
using System.Collections.Generic;
using System.ServiceModel;
using Emma.Config;
using Emma.Search.Contracts;
using NorroRen.BusinessModel.Model;
using NorroRen.BusinessModel.Model.MarketStatistics;
using log4net;

namespace NorroRen.Business.DataAccess.WS
{
    public class MarketStatisticsSearchWs : ClientBase<IMarketStatisticsSearch>, IMarketStatisticsSearchWs
    {
        [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
        public MarketStatisticsSearchWs() : base("endpointMarketStatsSearchService")
        {
            // The configured address is logged at debug level before it is used, which shows which
            // endpoint a given instance was pointed at, even when the value is empty.
            string searchServiceEndPointAddress = Configuration.Instance.Properties["SearchServiceEndPointAddress"];
            LogManager.GetLogger("Info").DebugFormat("MarketStatisticsSearchWs: endpointAddress = {0}", searchServiceEndPointAddress);
            // An empty value leaves the address from the endpointMarketStatsSearchService
            // configuration entry in place.
            if (!string.IsNullOrEmpty(searchServiceEndPointAddress))
            {
                Endpoint.Address = new EndpointAddress(searchServiceEndPointAddress);
            }
            
        }

        [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
        public List<MostActiveTrade> GetSecuritiesbyNumberofTrades(TradeStatisticsSearchCriteria criteria)
        {
            return Channel.GetSecuritiesbyNumberofTrades(criteria);
        }

        [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
        public List<MostActiveTrade> GetSecuritiesbyParAmount(TradeStatisticsSearchCriteria criteria)
        {
            return Channel.GetSecuritiesbyParAmount(criteria);
        }

        [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
        public List<MostActiveTrade> GetIssuersbyNumberofTrades(TradeStatisticsSearchCriteria criteria)
        {
            return Channel.GetIssuersbyNumberofTrades(criteria);
        }

        [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
        public List<MostActiveTrade> GetIssuersbyParAmount(TradeStatisticsSearchCriteria criteria)
        {
            return Channel.GetIssuersbyParAmount(criteria);
        }

        /// <summary>
        /// These two return MostActiveTradeByState rather than MostActiveTrade, although they take
        /// the same criteria type.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
        public List<MostActiveTradeByState> GetSecuritiesbyParAmountbyStatePrimary(TradeStatisticsSearchCriteria criteria)
        {
            return Channel.GetSecuritiesbyParAmountbyStatePrimary(criteria);
        }

        [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
        public List<MostActiveTradeByState> GetSecuritiesbyParAmountbyStateSecondary(TradeStatisticsSearchCriteria criteria)
        {
            return Channel.GetSecuritiesbyParAmountbyStateSecondary(criteria);
        }
    }
}
