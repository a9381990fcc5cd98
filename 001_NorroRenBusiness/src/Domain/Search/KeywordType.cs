using NorroRen.BusinessModel.Model;
using NorroRen.BusinessModel.Validation;

namespace NorroRen.Business.Domain.Search
{
    public class KeywordType
    {
        /// <summary>
        /// A value the CUSIP validator rejects is OTHER. A valid result of nine characters is
        /// CUSIP, and any other valid length is treated as CUSIP6.
        /// </summary>
        public static Keyword GetKeywordType(string keyword)
        {
            var validation = new CusipValidator(keyword);
            var cusipType = validation.GetValidCusip();
            switch (cusipType)
            {
                case null:
                    return Keyword.OTHER;
                default:
                    switch (cusipType.Length)
                    {
                        case 9:
                            return Keyword.CUSIP;
                        default:
                            return Keyword.CUSIP6;
                    }
            }
        }
    }
}
