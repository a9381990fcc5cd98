namespace NorroRen.BusinessModel.Model
{
    /// <summary>
    /// Row window of a result page for the paged search procedures; page 0 is the first page and
    /// rows are numbered from 1.
    /// </summary>
    public static class SearchHelper
    {
        public const int RowsPerPage = 20;

        public static int GetMinRowNum(int pageNum)
        {
            return pageNum * RowsPerPage + 1;
        }

        public static int GetMaxRowNum(int pageNum)
        {
            return (pageNum + 1) * RowsPerPage;
        }
    }
}
