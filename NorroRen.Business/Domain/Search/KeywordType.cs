using NorroRen.BusinessModel.Model;
using NorroRen.BusinessModel.Validation;

namespace NorroRen.Business.Domain.Search
{
    public class KeywordType
    {
        /// <summary>
        /// A value the CUSIP validator rejects is Keyword. A valid result of nine characters is
        /// Cusip9, and any other valid length is treated as Cusip6.
        /// </summary>
        public static Keyword GetKeywordType(string keyword)
        {
            var validation = new CusipValidator(keyword);
            var cusipType = validation.GetValidCusip();
            switch (cusipType)
            {
                case null:
                    return Keyword.Keyword;
                default:
                    switch (cusipType.Length)
                    {
                        case 9:
                            return Keyword.Cusip9;
                        default:
                            return Keyword.Cusip6;
                    }
            }
        }
    }
}
