/*
 * Checks a presale search form, setting _isValid false and appending a message for each problem
 * while continuing through every check. Validate requires some criteria, checks the CUSIP-6
 * length, runs issuer name and issue description through GlossaryKeywordValidator, checks each
 * date string's format, and then compares the begin/end pairs using the form's DateTime?
 * properties. Validate never clears ValidationMessages, so messages accumulate across calls on one
 * instance.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using NorroRen.BusinessModel.Model.Search;

namespace NorroRen.Business.Validation
{
    public class PreSaleSearchValidator : SearchValidatorBase
    {
        private readonly Comparer<DateTime?> _dateComparer = Comparer<DateTime?>.Default;

        public PreSaleSearchValidator()
        {
            ValidationMessages = new List<string>();
        }

        public void Validate(PreSaleSearchCriteriaForm criteria)
        {
            if (!criteria.CriteriaSpecified())
            {
                _isValid = false;
                ValidationMessages.Add("You must enter search criteria in at least one field.");
            }

            // Only the length is checked: any non-empty value of exactly 6 characters passes, and
            // an empty value is allowed.
            if (!string.IsNullOrEmpty(criteria.Cusip6) && criteria.Cusip6.Length != 6)
            {
                _isValid = false;
                ValidationMessages.Add("Invalid CUSIP-6.");
            }

            ValidateIssuerName(criteria);
            ValidateIssueDescription(criteria);
            // CompareDateRanges runs even when a format check failed, since it works on the form's
            // DateTime? properties rather than the strings.
            CheckDates(criteria);
            CompareDateRanges(criteria);
        }

        private void ValidateIssuerName(PreSaleSearchCriteriaForm criteria)
        {
            if (!string.IsNullOrEmpty(criteria.IssuerName))
            {
                // A new GlossaryKeywordValidator per field, so each field's messages start empty;
                // they are copied in only when it failed.
                var validator = new GlossaryKeywordValidator();
                validator.Validate(criteria.IssuerName);
                if (!validator.IsValid)
                {
                    _isValid = false;
                    ValidationMessages.AddRange(validator.ValidationMessages);
                }
            }
        }

        private void ValidateIssueDescription(PreSaleSearchCriteriaForm criteria)
        {
            if (!string.IsNullOrEmpty(criteria.IssueDescription))
            {
                var validator = new GlossaryKeywordValidator();
                validator.Validate(criteria.IssueDescription);
                if (!validator.IsValid)
                {
                    _isValid = false;
                    ValidationMessages.AddRange(validator.ValidationMessages);
                }
            }
        }

        private void CheckDates(PreSaleSearchCriteriaForm criteria)
        {
            if (!ValidateDate(criteria.POSDateBeginString))
            {
                _isValid = false;
                ValidationMessages.Add("\"From\" POS Date is not valid.");
            }

            if (!ValidateDate(criteria.POSDateEndString))
            {
                _isValid = false;
                ValidationMessages.Add("\"To\" POS Date is not valid.");
            }

            if (!ValidateDate(criteria.PostingDateBeginString))
            {
                _isValid = false;
                ValidationMessages.Add("\"From\" Posting Date is not valid.");
            }

            if (!ValidateDate(criteria.PostingDateEndString))
            {
                _isValid = false;
                ValidationMessages.Add("\"To\" Posting Date is not valid.");
            }

            if (!ValidateDate(criteria.DatedDateBeginString))
            {
                _isValid = false;
                ValidationMessages.Add("\"From\" Dated Date is not valid.");
            }

            if (!ValidateDate(criteria.DatedDateEndString))
            {
                _isValid = false;
                ValidationMessages.Add("\"To\" Dated Date is not valid.");
            }
        }

        /// <summary>
        /// Empty strings pass as optional; otherwise the text must match "M/d/yyyy" exactly under
        /// the UI culture, where "/" stands for that culture's date separator and month and day may
        /// have one or two digits.
        /// </summary>
        private bool ValidateDate(string date)
        {
            if (string.IsNullOrEmpty(date))
            {
                return true;
            }

            DateTime dateTime;
            if (!DateTime.TryParseExact(date, "M/d/yyyy", Thread.CurrentThread.CurrentUICulture, DateTimeStyles.None,
                                        out dateTime))
            {
                return false;
            }

            return true;
        }

        private void CompareDateRanges(PreSaleSearchCriteriaForm criteria)
        {
            // A pair is compared only when both ends are non-null; equal dates pass since only a
            // positive comparison fails.
            if (criteria.POSDateBegin != null && criteria.POSDateEnd != null)
            {
                if (_dateComparer.Compare(criteria.POSDateBegin, criteria.POSDateEnd) > 0)
                {
                    _isValid = false;
                    ValidationMessages.Add("\"To\" POS Date must be later than \"From\" POS Date.");
                }
            }

            if (criteria.PostingDateBegin != null && criteria.PostingDateEnd != null)
            {
                if (_dateComparer.Compare(criteria.PostingDateBegin, criteria.PostingDateEnd) > 0)
                {
                    _isValid = false;
                    ValidationMessages.Add("\"To\" Posting Date must be later than \"From\" Posting Date.");
                }
            }

            if (criteria.DatedDateBegin != null && criteria.DatedDateEnd != null)
            {
                if (_dateComparer.Compare(criteria.DatedDateBegin, criteria.DatedDateEnd) > 0)
                {
                    _isValid = false;
                    ValidationMessages.Add("\"To\" Dated Date must be later than \"From\" Dated Date.");
                }
            }
        }
    }
}
