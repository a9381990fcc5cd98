/*
 * Orders document-file items by their nullable DisplayOrder, ascending or descending, with the
 * direction read from the first argument's SortMethod alone. In both directions, null items and
 * items without a DisplayOrder sort ahead of the rest. When SortMethod is neither display-order
 * value, every pair compares equal, which leaves the relative order up to the sorting routine.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace NorroRen.BusinessModel.Model
{
    public class DocumentFileDisplayOrderComparer<T> : IComparer<T> where T : class, IDocumentFileManager
    {
        public int Compare(T x, T y)
        {
            if (y != null && x != null)
            {
                // Descending swaps the operands: for x = 3 and y = 7, 7.CompareTo(3) is positive,
                // so 7 comes first.
                if (x.SortMethod == DocumentFileSortMethod.DisplayOrderDesc)
                {
                    if (y.DisplayOrder != null)
                    {
                        if (x.DisplayOrder != null)
                        {
                            return y.DisplayOrder.Value.CompareTo(x.DisplayOrder.Value);
                        }
                        else
                        {
                            return -1;
                        }
                    }
                    else
                    {
                        if (x.DisplayOrder != null)
                        {
                            return 1;
                        }
                        else
                        {
                            return 0;
                        }
                    }
                }
                if (x.SortMethod == DocumentFileSortMethod.DisplayOrderAsc)
                {
                    if (y.DisplayOrder != null)
                    {
                        if (x.DisplayOrder != null)
                        {
                            return x.DisplayOrder.Value.CompareTo(y.DisplayOrder.Value);
                        }
                        else
                        {
                            return -1;
                        }
                    }
                    else
                    {
                        if (x.DisplayOrder != null)
                        {
                            return 1;
                        }
                        else
                        {
                            return 0;
                        }
                    }
                }
            }
            else
            {
                // Here one or both items are null. A non-null x returns 1, which places the null y
                // first; if both are null, the method falls through to 0.
                if (x != null)
                {
                    return 1;
                }

                if (y != null)
                {
                    return -1;
                }
            }

            return 0;
        }
    }
}
