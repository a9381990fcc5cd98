using System;
using System.Collections.Generic;
using NorroRen.BusinessModel.Model;

namespace NorroRen.Business.DataAccess.DTO
{
    /// <summary>
    /// One continuing-disclosure file with the disclosure data and type of the submission it
    /// belongs to.
    /// </summary>
    [Serializable]
    public class ContinuingDisclosureSubmissionFileDTO : IComparable
    {
        public ContinuingDisclosureData DisclosureData { get; set; }
        public ContinuingDisclosureType DisclosureType { get; set; }
        public SubmissionFile SubmissionFile { get; set; }
        public string TorrotoId { get; set; }
        public DateTime? LastModifiedDate { get; set; }
        public DateTime? OriginalPostingDate { get; set; }
        public bool ConfirmationFlag { get; set; }
        public DocumentFileSortMethod SubmissionFileSortMethod { get; set; }

        /// <summary>
        /// Orders by this file's SubmissionFileSortMethod: posting date or display order, either
        /// way; any other method leaves files equal.
        /// </summary>
        public int CompareTo(object obj)
        {
            // A null obj passes the cast, and the call then fails with NullReferenceException on
            // other.SubmissionFile; an object of any other type throws InvalidCastException.
            var other = (ContinuingDisclosureSubmissionFileDTO)obj;
            // Only this file's sort method is read. Every file in one sort should carry the same
            // method, or the order depends on which file is compared first.
            switch (SubmissionFileSortMethod)
            {
                // Comparer<T?>.Default puts null before any value. The descending cases swap the
                // operands, so files with no posting date or display order come last there and
                // first in the ascending cases.
                case DocumentFileSortMethod.PostingDateDesc:
                    return Comparer<DateTime?>.Default.Compare(other.SubmissionFile.PostingDate, SubmissionFile.PostingDate);
                case DocumentFileSortMethod.PostingDateAsc:
                    return Comparer<DateTime?>.Default.Compare(SubmissionFile.PostingDate, other.SubmissionFile.PostingDate);
                case DocumentFileSortMethod.DisplayOrderDesc:
                // DefaultDescending orders exactly as DisplayOrderDesc.
                case DocumentFileSortMethod.DefaultDescending:
                    return Comparer<int?>.Default.Compare(other.SubmissionFile.DisplayOrder, SubmissionFile.DisplayOrder);
                case DocumentFileSortMethod.DisplayOrderAsc:
                    return Comparer<int?>.Default.Compare(SubmissionFile.DisplayOrder, other.SubmissionFile.DisplayOrder);
                default:
                    return 0;
            }
        }
    }
}
