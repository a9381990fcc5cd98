using System.Collections.Generic;
using System.Linq;

namespace NorroRen.Business.Utility
{
    public static class LinqExtensions
    {
        public static IEnumerable<IEnumerable<T>> Partition<T>(this IEnumerable<T> source, int size)
        {
            // Ten items with size 3 give four parts of 3, 3, 3 and 1. A size of 0 throws
            // DivideByZeroException.
            for (int p = 0; p < (source.Count() / size) + (source.Count() % size > 0 ? 1 : 0); p++)
                yield return source.Skip(size * p).Take(size);
        }
    }
}
