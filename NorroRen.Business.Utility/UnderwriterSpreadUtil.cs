/*
 * Formats a nullable spread. Values up to 100, negatives included, get a percent sign. Larger
 * values get a dollar sign with thousands separators. Null passes through as null.
 */
namespace NorroRen.Business.Utility
{
    public class UnderwriterSpreadUtil
    {
        public static string GetFormatedUnderwriterSpread(decimal? uwSpread)
        {
            if (uwSpread != null)
            {
                if (uwSpread <= 100
                    && uwSpread != null)
                {
                    return uwSpread + " %";
                }
                // For example, 1234.5 gives "$1,234.50".
                return "$" + string.Format("{0:0,0.00}", uwSpread);
            }

            return null;
        }
    }
}
