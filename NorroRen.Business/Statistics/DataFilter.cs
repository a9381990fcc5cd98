/*
 * Converts lists of Statistic records into label-to-value dictionaries for charts. FilterStats
 * passes the records through a pie chart source and pairs its legend texts with its numeric values
 * by position. Each line-graph method filters records on exact, case-sensitive StatsItem and
 * SubCategory values and orders them by BeginDate. It keys each value by the short date string of
 * BeginDate, then groups the series under fixed names in an outer dictionary. Nothing is kept
 * between calls, and every call builds new dictionaries.
 */
using NorroRen.Business.Charts;
using NorroRen.BusinessModel.Model;
using System;
using System.Collections.Generic;
using System.Linq;


namespace NorroRen.Business.Statistics
{
    public static class DataFilter
    {
        /// <summary>
        /// Assigns the records to the caller's pie source, which changes that object. NumericValues
        /// and LegendText are read only after that assignment.
        /// </summary>
        public static Dictionary<string, double> FilterStats(List<Statistic> stats, IPieChartSource pieSource)
        {
            IPieChartSource source = pieSource;
          
            source.DataSource = stats;
            
            List<double> p = source.NumericValues;
            List<string> l = source.LegendText;

            Dictionary<string, double> values = new Dictionary<string, double>();
            // The loop runs to the count of numeric values, so LegendText needs at least that many
            // entries or the indexer throws. A repeated legend text makes Add throw, and so does a
            // null one.
            for(int x=0; x < p.Count; x++)
            {
                values.Add(l[x], p[x]);
            }

            return values; 
        }


        public static Dictionary<String, Dictionary<String, double>> AllTradesLineGraph(IList<Statistic> stats)
        {
            // Dividing by one million expresses PAR amounts in millions, so a StatsValue of
            // 2500000 becomes 2.5. A null stats list makes the query throw ArgumentNullException.
            List<Tuple<DateTime, double>> parAmount = (from d in stats 
                                                       where d.StatsItem == "PAR" && d.SubCategory == "ALL TRADES" 
                                                        orderby d.BeginDate 
                                                        select new Tuple<DateTime, double>(d.BeginDate, d.StatsValue / (double)1000000)).ToList();
            // Trade counts are kept unscaled.
            List<Tuple<DateTime, double>> noOfTrades = (from d in stats 
                                                     where d.StatsItem == "TRADE" && d.SubCategory == "ALL TRADES" 
                                                        orderby d.BeginDate 
                                                        select new Tuple<DateTime, double>(d.BeginDate, d.StatsValue)).ToList();
            Dictionary<String, double> parAmountDic = new Dictionary<string, double>();
            Dictionary<String, double> noOfTradesDic = new Dictionary<string, double>();
            // Keys come from ToShortDateString, so their format follows the current culture. Two
            // matching records on the same calendar day, even at different times, produce the same
            // key and Add throws. Sorting first means entries are added in date order.
            foreach (var i in parAmount)
            {
                parAmountDic.Add(i.Item1.ToShortDateString(), i.Item2);
            }

            foreach(var i in noOfTrades)
            {
                noOfTradesDic.Add(i.Item1.ToShortDateString(), i.Item2);
            }

            // A series with no matching records appears here as an empty dictionary, not as a
            // missing key.
            var dataSet = new Dictionary<String, Dictionary<String, double>>() { { "ParAmount", parAmountDic }, { "NumberOfTrades", noOfTradesDic } };
            return dataSet;
        }


        /// <summary>
        /// Follows the same steps as AllTradesLineGraph, but builds three PAR series split by
        /// SubCategory, each converted to millions.
        /// </summary>
        public static Dictionary<String, Dictionary<String, double>> ParAmtByTradeLineGraph(List<Statistic> stats)
        {
            List<Tuple<DateTime, double>> customerBoughtAmt = (from d in stats
                                                       where d.StatsItem == "PAR" && d.SubCategory == "CUSTOMER BOUGHT"
                                                               orderby d.BeginDate
                                                                select new Tuple<DateTime, double>(d.BeginDate, d.StatsValue / (double)1000000)).ToList();
            List<Tuple<DateTime, double>> customerSoldAmt = (from d in stats
                                                     where d.StatsItem == "PAR" && d.SubCategory == "CUSTOMER SOLD"
                                                             orderby d.BeginDate
                                                              select new Tuple<DateTime, double>(d.BeginDate, d.StatsValue / (double)1000000)).ToList();
            List<Tuple<DateTime, double>> interDealerAmt = (from d in stats
                                                     where d.StatsItem == "PAR" && d.SubCategory == "INTER-DEALER TRADE"
                                                            orderby d.BeginDate
                                                             select new Tuple<DateTime, double>(d.BeginDate, d.StatsValue / (double)1000000)).ToList();
            // Each of these dictionaries receives exactly one series, keyed by short date string.
            // A duplicate date within a series throws, as in AllTradesLineGraph.
            Dictionary<String, double> customerBoughtDic = new Dictionary<string, double>();
            Dictionary<String, double> customerSoldDic = new Dictionary<string, double>();
            Dictionary<String, double> interDealerDic = new Dictionary<string, double>();
            foreach (var i in customerBoughtAmt)
            {
                customerBoughtDic.Add(i.Item1.ToShortDateString(), i.Item2);
            }

            foreach (var i in customerSoldAmt)
            {
                customerSoldDic.Add(i.Item1.ToShortDateString(), i.Item2);
            }

            foreach (var i in interDealerAmt)
            {
                interDealerDic.Add(i.Item1.ToShortDateString(), i.Item2);
            }

            // The outer keys are fixed names and do not depend on the SubCategory strings used for
            // filtering.
            var dataSet = new Dictionary<String, Dictionary<String, double>>() {
                                                                                 { "CustomerBought", customerBoughtDic },
                                                                                 { "CustomerSold", customerSoldDic },
                                                                                 { "InterDealer", interDealerDic } };
            return dataSet;
        }


        /// <summary>
        /// Builds the same three SubCategory series as ParAmtByTradeLineGraph, but from TRADE
        /// records with raw, unscaled values.
        /// </summary>
        public static Dictionary<String, Dictionary<String, double>> TradeTypeLineGraph(List<Statistic> stats)
        {
            List<Tuple<DateTime, double>> customerBought = (from d in stats
                                                            where d.StatsItem == "TRADE" && d.SubCategory == "CUSTOMER BOUGHT"
                                                               orderby d.BeginDate
                                                                select new Tuple<DateTime, double>(d.BeginDate, d.StatsValue)).ToList();
            List<Tuple<DateTime, double>> customerSold = (from d in stats
                                                          where d.StatsItem == "TRADE" && d.SubCategory == "CUSTOMER SOLD"
                                                            orderby d.BeginDate
                                                            select new Tuple<DateTime, double>(d.BeginDate, d.StatsValue)).ToList();
            List<Tuple<DateTime, double>> interDealerTrade = (from d in stats
                                                              where d.StatsItem == "TRADE" && d.SubCategory == "INTER-DEALER TRADE"
                                                            orderby d.BeginDate
                                                              select new Tuple<DateTime, double>(d.BeginDate, d.StatsValue)).ToList();
            // Same-day duplicates within one series make Add throw here too. The same date may
            // still appear in different series, because each series has its own dictionary.
            Dictionary<String, double> customerBoughtDic = new Dictionary<string, double>();
            Dictionary<String, double> customerSoldDic = new Dictionary<string, double>();
            Dictionary<String, double> interDealerDic = new Dictionary<string, double>();
            foreach (var i in customerBought)
            {
                customerBoughtDic.Add(i.Item1.ToShortDateString(), i.Item2);
            }

            foreach (var i in customerSold)
            {
                customerSoldDic.Add(i.Item1.ToShortDateString(), i.Item2);
            }

            foreach (var i in interDealerTrade)
            {
                interDealerDic.Add(i.Item1.ToShortDateString(), i.Item2);
            }

            // Uses the same three outer keys as ParAmtByTradeLineGraph, so both results have the
            // same shape and differ only in the values.
            var dataSet = new Dictionary<String, Dictionary<String, double>>() {  
                                                                                { "CustomerBought", customerBoughtDic },
                                                                                 { "CustomerSold", customerSoldDic },
                                                                                 { "InterDealer", interDealerDic } };
            return dataSet;
        }
                
    }
}
