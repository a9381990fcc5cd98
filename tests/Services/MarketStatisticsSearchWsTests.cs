using System.Collections.Generic;
using NorroRen.Business.DataAccess.WS;
using NorroRen.BusinessModel.Enum;
using NorroRen.BusinessModel.Model;
using NorroRen.BusinessModel.Model.MarketStatistics;
using StandIns.Services;
using Xunit;

namespace NorroRen.Tests.Services
{
    /// <summary>MarketStatisticsSearchWs (endpointMarketStatsSearchService): the six most-active lists.</summary>
    public class MarketStatisticsSearchWsTests
    {
        private readonly MarketStatisticsSearchStandIn _service = StandInHost.Start<MarketStatisticsSearchStandIn>();

        /// <summary>
        /// Every field holds a distinct non-default value, so AssertCriteriaSent can tell whether
        /// each one reached the service.
        /// </summary>
        private static readonly TradeStatisticsSearchCriteria Criteria = new TradeStatisticsSearchCriteria
        {
            TradeDatePeriod = TradeDatePeriod.Monthly, State = "VA", TradeType = "S", TaxStatus = "N", Month = 5, Year = 2024, NumberofRecords = 10
        };

        [Theory]
        [InlineData("GetSecuritiesbyNumberofTrades")]
        [InlineData("GetSecuritiesbyParAmount")]
        [InlineData("GetIssuersbyNumberofTrades")]
        [InlineData("GetIssuersbyParAmount")]
        public void Most_active_trade_lists(string list)
        {
            _service.Answer(list, new List<MostActiveTrade> { new MostActiveTrade { CUSIP = "123456AB7", Rank = 1, NumberOfTrades = 42 } });

            // The method is found by the name in the theory row, so the client method and the
            // service operation must share that name.
            var trades = (List<MostActiveTrade>)typeof(MarketStatisticsSearchWs).GetMethod(list).Invoke(new MarketStatisticsSearchWs(), new object[] { Criteria });

            // NumberOfTrades is a double, hence 42d; a boxed int 42 would not compare equal.
            Assert.Equal(new object[] { "123456AB7", 1, 42d }, new object[] { trades[0].CUSIP, trades[0].Rank, trades[0].NumberOfTrades });
            AssertCriteriaSent(list);
        }

        [Theory]
        [InlineData("GetSecuritiesbyParAmountbyStatePrimary")]
        [InlineData("GetSecuritiesbyParAmountbyStateSecondary")]
        public void Most_active_by_state_lists(string list)
        {
            _service.Answer(list, new List<MostActiveTradeByState> { new MostActiveTradeByState { State = "Virginia", StateAbbreviation = "VA", NumberofQusips = 12 } });

            var states = (List<MostActiveTradeByState>)typeof(MarketStatisticsSearchWs).GetMethod(list).Invoke(new MarketStatisticsSearchWs(), new object[] { Criteria });

            // NumberofQusips is compared as an int, so its type must stay int.
            Assert.Equal(new object[] { "VA", 12 }, new object[] { states[0].StateAbbreviation, states[0].NumberofQusips });
            AssertCriteriaSent(list);
        }

        /// <summary>
        /// All seven criteria fields must arrive unchanged for every list.
        /// </summary>
        private void AssertCriteriaSent(string list)
        {
            var sent = (TradeStatisticsSearchCriteria)_service.SentTo(list)[0].Args[0];
            Assert.Equal(new object[] { TradeDatePeriod.Monthly, "VA", "S", "N", 5, 2024, 10 },
                new object[] { sent.TradeDatePeriod, sent.State, sent.TradeType, sent.TaxStatus, sent.Month, sent.Year, sent.NumberofRecords });
        }
    }
}
