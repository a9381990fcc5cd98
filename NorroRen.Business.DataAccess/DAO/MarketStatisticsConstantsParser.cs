/*
 * Converts market-statistics filter strings into quarter text, TradeDatePeriod enum values and
 * one-letter trade-type and tax-status codes. Unrecognised input yields an empty string or
 * TradeDatePeriod.None rather than an error.
 */
using System;
using NorroRen.BusinessModel.Enum;

namespace NorroRen.Business.DataAccess.DAO
{
    public static class MarketStatisticsConstantsParser
    {

        /// <summary>
        /// Case-insensitive, so "q3" returns "Q3", and any other text returns an empty string. A
        /// null quarter throws at ToUpper.
        /// </summary>
        public static string ParseQuarter(string quarter)
        {
            string output = string.Empty;
            switch (quarter.ToUpper())
            {
                case "Q1":
                    output = "Q1";
                    break;
                case "Q2":
                    output = "Q2";
                    break;
                case "Q3":
                    output = "Q3";
                    break;
                case "Q4":
                    output = "Q4";
                    break;
            }
            return output;
        }

        /// <summary>
        /// Also case-insensitive, returning None for unknown text or throwing on null. The enum is
        /// fully qualified because this method shares its name with the type.
        /// </summary>
        public static TradeDatePeriod TradeDatePeriod(string period)
        {
            NorroRen.BusinessModel.Enum.TradeDatePeriod dataPeriod = NorroRen.BusinessModel.Enum.TradeDatePeriod.None;
            switch (period.ToUpper())
            {
                case "WEEKLY":
                    dataPeriod = NorroRen.BusinessModel.Enum.TradeDatePeriod.Weekly;
                    break;
                case "MONTHLY":
                    dataPeriod = NorroRen.BusinessModel.Enum.TradeDatePeriod.Monthly;
                    break;
                case "QUARTERLY":
                    dataPeriod = NorroRen.BusinessModel.Enum.TradeDatePeriod.Quaterly;
                    break;
                case "YEARLY":
                    dataPeriod = NorroRen.BusinessModel.Enum.TradeDatePeriod.Yearly;
                    break;
            }
            return dataPeriod;
        }

        /// <summary>
        /// Matches exact, case-sensitive labels, so "customer bought" returns an empty string. A
        /// null type matches no case and also returns an empty string.
        /// </summary>
        public static string TradeType(string type)
        {
            string tradeType = "";
            switch (type)
            {
                case "Customer bought":
                    tradeType = "S";
                    break;
                case "Inter-dealer Trade":
                    tradeType = "D";
                    break;
                case "Customer sold":
                    tradeType = "P";
                    break;
            }
            return tradeType;
        }

        /// <summary>
        /// Uses the same exact-match rule as TradeType, with "Taxable" mapping to Y and "Tax
        /// Exempt" to N.
        /// </summary>
        public static string TaxStatus(string status)
        {
            string taxStatus = "";
            switch (status)
            {
                case "Tax Exempt":
                    taxStatus = "N";
                    break;
                case "Taxable":
                    taxStatus = "Y";
                    break;
                case "Subject to AMT":
                    taxStatus = "U";
                    break;
            }
            return taxStatus;
        }
    }
}
