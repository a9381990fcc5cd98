/*
 * Groups compile-time string codes: one-letter tax status and trade type codes, quarter labels and
 * an account identifier. Because they are const, each value is copied into calling assemblies at
 * build time, so changing one means rebuilding every caller.
 */
namespace NorroRen.Business.DataAccess.DAO
{
    public static class MarketStatisticsConstants
    {
        public const string TaxStatusAll = "";
        public const string TaxStatusTaxable = "Y";
        public const string TaxStatusTaxExempt = "N";
        public const string TaxStatusSubjectToAmt = "U";

        public const string TradeTypeAll = "";
        public const string TradeTypeCustomerBought = "S";
        public const string TradeTypeInterDealerTrade = "D";
        public const string TradeTypeCustomerSold = "P";

        public const string Q1 = "Q1";
        public const string Q2 = "Q2";
        public const string Q3 = "Q3";
        public const string Q4 = "Q4";

        public const string GoogleAccountNumber = "UA-00000000-0";
    }
}
