// Stand-in for the outside Emma.Search.Contracts library: the service contract of the market
// statistics search (most active trades), whose data contracts are the project's model types.
using System.Collections.Generic;
using System.ServiceModel;
using NorroRen.BusinessModel.Model;
using NorroRen.BusinessModel.Model.MarketStatistics;

namespace Emma.Search.Contracts
{
    [ServiceContract]
    public interface IMarketStatisticsSearch
    {
        [OperationContract] List<MostActiveTrade> GetSecuritiesbyNumberofTrades(TradeStatisticsSearchCriteria criteria);
        [OperationContract] List<MostActiveTrade> GetSecuritiesbyParAmount(TradeStatisticsSearchCriteria criteria);
        [OperationContract] List<MostActiveTrade> GetIssuersbyNumberofTrades(TradeStatisticsSearchCriteria criteria);
        [OperationContract] List<MostActiveTrade> GetIssuersbyParAmount(TradeStatisticsSearchCriteria criteria);
        [OperationContract] List<MostActiveTradeByState> GetSecuritiesbyParAmountbyStatePrimary(TradeStatisticsSearchCriteria criteria);
        [OperationContract] List<MostActiveTradeByState> GetSecuritiesbyParAmountbyStateSecondary(TradeStatisticsSearchCriteria criteria);
    }
}
