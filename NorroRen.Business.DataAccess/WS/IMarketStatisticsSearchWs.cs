/*
 * Declares six market statistics queries that take the same TradeStatisticsSearchCriteria. Four
 * return MostActiveTrade lists for securities or issuers by number of trades or by par amount. Two
 * return MostActiveTradeByState lists by par amount, one for primary and one for secondary
 * trading.
 */
using System.Collections.Generic;
using NorroRen.BusinessModel.Model;
using NorroRen.BusinessModel.Model.MarketStatistics;

namespace NorroRen.Business.DataAccess.WS
{
    public interface IMarketStatisticsSearchWs
    {
        List<MostActiveTrade> GetSecuritiesbyNumberofTrades(TradeStatisticsSearchCriteria criteria);
        List<MostActiveTrade> GetSecuritiesbyParAmount(TradeStatisticsSearchCriteria criteria);
        List<MostActiveTrade> GetIssuersbyNumberofTrades(TradeStatisticsSearchCriteria criteria);
        List<MostActiveTrade> GetIssuersbyParAmount(TradeStatisticsSearchCriteria criteria);
        List<MostActiveTradeByState> GetSecuritiesbyParAmountbyStatePrimary(TradeStatisticsSearchCriteria criteria);
        List<MostActiveTradeByState> GetSecuritiesbyParAmountbyStateSecondary(TradeStatisticsSearchCriteria criteria);
    }
}
