/*
 * String codes for three entry types: a single CUSIP9, bulk CUSIP9 and other.
 */
namespace NorroRen.BusinessModel.Model
{
    public class ContinuingDisclosureEntryType
    {
        public const string Cusip9 = "CUSIP9";
        public const string Cusip9Bulk = "CUSIP9BULK";
        public const string Other = "OTHER";

    }
}
