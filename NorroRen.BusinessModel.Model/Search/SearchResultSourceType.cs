/*
 * Integer codes for the three sources a search result can come from.
 */
namespace NorroRen.BusinessModel.Model.Search
{
    public class SearchResultSourceType
    {
        public const int PrimaryMarket = 1;
        public const int SecurityMaster = 2;
        public const int PreSale = 3;
    }
}
