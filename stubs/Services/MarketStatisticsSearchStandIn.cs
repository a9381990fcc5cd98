// Stand-in for the market-statistics search service (Emma.Search.Contracts.IMarketStatisticsSearch),
// the server MarketStatisticsSearchWs calls: answers the lists the caller put in, records the criteria sent.
using System.Collections.Generic;
using Emma.Search.Contracts;
using NorroRen.BusinessModel.Model;
using NorroRen.BusinessModel.Model.MarketStatistics;

namespace StandIns.Services
{
    public class MarketStatisticsSearchStandIn : StandInService, IMarketStatisticsSearch
    {
        public List<MostActiveTrade> GetSecuritiesbyNumberofTrades(TradeStatisticsSearchCriteria criteria) { return Reply<List<MostActiveTrade>>(nameof(GetSecuritiesbyNumberofTrades), criteria); }
        public List<MostActiveTrade> GetSecuritiesbyParAmount(TradeStatisticsSearchCriteria criteria) { return Reply<List<MostActiveTrade>>(nameof(GetSecuritiesbyParAmount), criteria); }
        public List<MostActiveTrade> GetIssuersbyNumberofTrades(TradeStatisticsSearchCriteria criteria) { return Reply<List<MostActiveTrade>>(nameof(GetIssuersbyNumberofTrades), criteria); }
        public List<MostActiveTrade> GetIssuersbyParAmount(TradeStatisticsSearchCriteria criteria) { return Reply<List<MostActiveTrade>>(nameof(GetIssuersbyParAmount), criteria); }
        public List<MostActiveTradeByState> GetSecuritiesbyParAmountbyStatePrimary(TradeStatisticsSearchCriteria criteria) { return Reply<List<MostActiveTradeByState>>(nameof(GetSecuritiesbyParAmountbyStatePrimary), criteria); }
        public List<MostActiveTradeByState> GetSecuritiesbyParAmountbyStateSecondary(TradeStatisticsSearchCriteria criteria) { return Reply<List<MostActiveTradeByState>>(nameof(GetSecuritiesbyParAmountbyStateSecondary), criteria); }
    }
}
