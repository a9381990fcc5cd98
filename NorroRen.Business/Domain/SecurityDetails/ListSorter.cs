/*
 * Reorders a list of submission files in place by a chosen sort method and records that method on
 * each item. The first overload sorts with LINQ, then refills the caller's list. The second sets
 * the method on each DTO and then calls List.Sort, which orders them by the DTO's default
 * comparison.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NorroRen.Business.DataAccess.DTO;
using NorroRen.BusinessModel.Model;

namespace NorroRen.Business.Domain.SecurityDetails {

    public class ListSorter {

        public static void SortSubmissionFiles(List<SubmissionFile> files, DocumentFileSortMethod sortMethod) {
            List<SubmissionFile> sorted;

            switch (sortMethod) {
                case DocumentFileSortMethod.PostingDateDesc:
                    // LINQ ordering is stable, so files with equal keys keep their previous
                    // relative order.
                    sorted = files.OrderByDescending(f => f.PostingDate).ToList();
                    break;
                case DocumentFileSortMethod.PostingDateAsc:
                    sorted = files.OrderBy(f => f.PostingDate).ToList();
                    break;
                // DefaultDescending falls through to the same display-order descending sort.
                case DocumentFileSortMethod.DefaultDescending:
                case DocumentFileSortMethod.DisplayOrderDesc:
                    sorted = files.OrderByDescending(f => f.DisplayOrder).ToList();
                    break;
                case DocumentFileSortMethod.DisplayOrderAsc:
                    sorted = files.OrderBy(f => f.DisplayOrder).ToList();
                    break;
                default:
                    throw new InvalidOperationException("DocumentFileSortMethod was not handled.");
            }

            // Refilling the passed list instead of reassigning it lets the caller's reference see
            // the new order.
            files.Clear();
            files.AddRange(sorted);

            files.ForEach(f => f.SortMethod = sortMethod);
        }

        public static void SortSubmissionFiles(List<ContinuingDisclosureSubmissionFileDTO> files, DocumentFileSortMethod sortMethod) {
            foreach (ContinuingDisclosureSubmissionFileDTO file in files) {
                file.SubmissionFileSortMethod = sortMethod;
            }

            files.Sort();
        }
    }
}
