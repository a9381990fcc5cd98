using System.Collections.Generic;

namespace NorroRen.Business.DataAccess
{
    public class ListSplitter<T>
        where T : class
    {
   
        /// <summary>
        /// Cuts the list into consecutive chunks of listSize, each a new list, with a shorter last
        /// chunk: 7 items with size 3 give 3, 3, 1. An empty input gives an empty result.
        /// </summary>
        public List<List<T>> SplitList(List<T> lists, int listSize)
        {
            var nFils = new List<List<T>>();
            for (int i = 0; i < lists.Count; i += listSize)
            {
                nFils.Add(lists.GetRange(i, System.Math.Min(listSize, lists.Count - i)));
            }

            return nFils;
        }
    }
}
