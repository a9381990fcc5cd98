using System.Diagnostics.CodeAnalysis;

namespace NorroRen.Business.Utility
{
    [ExcludeFromCodeCoverage]
    public class PageNumUtil
    {
        /// <summary>
        /// Manipulates current pageNum incrementing to next page number or skipping to the max page number
        /// </summary>
        /// <param name="pageNum">current pagenum</param>
        /// <param name="maxPageNum">maxpagenum</param>
        /// <param name="navigateBySinglePageIncrements">indicates whether navigation is full skip against max page num or incremental use by single step</param>
        /// <param name="increment">indicates whether want to skip to the max page or (just perform single increment by 1)</param>
        public static int GetPageNum(int pageNum, int maxPageNum, bool navigateBySinglePageIncrements, bool increment)
        {
            // Single steps are not clamped: the result can drop below 0 or exceed maxPageNum, so
            // callers must bound it.
            if (navigateBySinglePageIncrements)
            {
                if (increment)
                {
                    pageNum++;
                }
                else
                {
                    pageNum--;
                }
            }
            else
            {
                if (increment)
                {
                    pageNum = maxPageNum;
                }
                else
                {
                    // Jumping back always lands on 0 and jumping forward on maxPageNum, whatever
                    // pageNum was.
                    pageNum = 0;
                }
            }
            return pageNum;
        }
    }
}
