/*
 * Checks a CD search criteria form and collects human-readable error messages. ValidateCD stores
 * the form, resets the inherited _isValid flag and message list, then runs each check in a fixed
 * order against that stored form. The checks cover CUSIP, date string formats, from/to ordering,
 * issuer and description keywords, a required posting date and a 31-day posting span. Each failure
 * lowers the shared flag and appends a message, so callers read the returned bool or the inherited
 * IsValid and ValidationMessages afterwards.
 */
using System;
using System.Collections.Generic;
using NorroRen.BusinessModel.Model.Search;
using NorroRen.BusinessModel.Validation;
using Emma.Config;

namespace NorroRen.Business.Validation
{
    public class CDSearchValidator : SearchValidatorBase
    {
        /// <summary>
        /// The default comparer for DateTime? orders null before any value and compares non-null
        /// dates chronologically.
        /// </summary>
        private readonly Comparer<DateTime?> _dateComparer = Comparer<DateTime?>.Default;
        private CDSearchCriteriaForm _criteriaForm = new CDSearchCriteriaForm();

        public CDSearchValidator()
        {
            // Gives ValidationMessages a non-null list before the first ValidateCD call.
            ValidationMessages = new List<string>();
        }
        
        /// <summary>
        /// Every check runs and adds its own message, so one call can report several errors at
        /// once. Each call starts valid with no messages; within it _isValid only goes from true
        /// to false.
        /// </summary>
        public bool ValidateCD(CDSearchCriteriaForm criteriaForm)
        {
            _criteriaForm = criteriaForm;
            _isValid = true;
            ValidationMessages = new List<string>();
            
            // This call order is the order in which messages appear in ValidationMessages.
            ValidateCusip();
            ValidateDates();
            ValidateDateRanges();
            ValidateIssuerName();
            ValidateIssueDescription();
            ValidatePostingDateRequired();
            ValidatePostedDateRangeSpan();
            return _isValid;
        }

        /// <summary>
        /// Uses the typed posting dates and acts only when both are set.
        /// </summary>
        private void ValidatePostedDateRangeSpan()
        {
            if (_criteriaForm.PostingDateBegin != null)
            {
                if (_criteriaForm.PostingDateEnd != null)
                {
                    // Fails when End is at or past Begin plus 31 days: with Begin Jan 1, an End of
                    // Feb 1 fails and Jan 31 passes.
                    if (_criteriaForm.PostingDateBegin.Value.AddDays(31) <= _criteriaForm.PostingDateEnd)
                    {
                        _isValid = false;
                        ValidationMessages.Add("Posted date range may not span more than 31 days.");
                    }
                }
            }
        }

        private void ValidatePostingDateRequired()
        {
            // IsNullOrEmpty treats a whitespace-only string as present, so such input passes here
            // but is reported by ValidateDates, since TryParse rejects it.
            if (string.IsNullOrEmpty(_criteriaForm.PostingDateBeginString) && string.IsNullOrEmpty(_criteriaForm.PostingDateEndString))
            {
                _isValid = false;
                ValidationMessages.Add("At least Posted 'from' date or Posted 'to' date is required.");
            }
        }

        private void ValidateDates()
        {
            ValidateDateString(_criteriaForm.PeriodDateBeginString, "Disclosure Period 'from' date");
            ValidateDateString(_criteriaForm.PeriodDateEndString, "Disclosure Period 'to' date");
            ValidateDateString(_criteriaForm.PostingDateBeginString, "Posted 'from' date");
            ValidateDateString(_criteriaForm.PostingDateEndString, "Posted 'to' date");
        }

        /// <summary>
        /// Empty or null strings count as valid here; only non-empty text that DateTime.TryParse
        /// rejects under the current culture is reported, tagged with dateType.
        /// </summary>
        private void ValidateDateString(string dateStringToValidate, string dateType)
        {
            DateTime dummyDate;
            if (!string.IsNullOrEmpty(dateStringToValidate) && !DateTime.TryParse(dateStringToValidate, out dummyDate))
            {
                _isValid = false;
                ValidationMessages.Add(string.Format("{0} is not in the correct date format.", dateType));
            }
        }

        private void ValidateCusip()
        {
            CusipValidator cusipValidator = new CusipValidator(_criteriaForm.CUSIP, true, true);
            // A blank CUSIP passes whatever the CusipValidator says; otherwise the validator must
            // accept it.
            if (!(cusipValidator.IsValid() || string.IsNullOrEmpty(_criteriaForm.CUSIP)))
            {
                _isValid = false;
                ValidationMessages.Add("Please provide a valid CUSIP.");
            }
        }

        /// <summary>
        /// Both ranges are checked independently and only when both ends are set; equal from and to
        /// dates pass because only a comparison result above zero fails.
        /// </summary>
        private void ValidateDateRanges()
        {
            if (_criteriaForm.PeriodDateBegin != null)
            {
                if (_criteriaForm.PeriodDateEnd != null)
                {
                    if (
                        _dateComparer.Compare(ValueParser.ParseDate(_criteriaForm.PeriodDateBegin),
                                              ValueParser.ParseDate(_criteriaForm.PeriodDateEnd)) > 0)
                    {
                        _isValid = false;
                        ValidationMessages.Add("Disclosure period 'from' date must be equal to or before 'to' date.");
                    }
                }
            }
            if (_criteriaForm.PostingDateBegin != null)
            {
                if (_criteriaForm.PostingDateEnd != null)
                {
                    if (
                        _dateComparer.Compare(ValueParser.ParseDate(_criteriaForm.PostingDateBegin),
                                              ValueParser.ParseDate(_criteriaForm.PostingDateEnd)) > 0)
                    {
                        _isValid = false;
                        ValidationMessages.Add("Posting 'from' date must be equal to or before 'to' date.");
                    }
                }
            }
        }

        /// <summary>
        /// Delegates to a fresh GlossaryKeywordValidator and copies its messages on failure; &amp;=
        /// keeps _isValid false once any earlier check failed.
        /// </summary>
        private void ValidateIssuerName()
        {
            if (!string.IsNullOrEmpty(_criteriaForm.IssuerName))
            {
                GlossaryKeywordValidator issuerNameValidator = new GlossaryKeywordValidator();
                issuerNameValidator.Validate(_criteriaForm.IssuerName);
                _isValid &= issuerNameValidator.IsValid;
                if (!issuerNameValidator.IsValid)
                {
                    ValidationMessages.AddRange(issuerNameValidator.ValidationMessages);
                }
            }
        }
        /// <summary>
        /// Same delegation as ValidateIssuerName, applied to the issue description.
        /// </summary>
        private void ValidateIssueDescription()
        {
            if (!string.IsNullOrEmpty(_criteriaForm.IssueDescription))
            {
                GlossaryKeywordValidator issuerNameValidator = new GlossaryKeywordValidator();
                issuerNameValidator.Validate(_criteriaForm.IssueDescription);
                _isValid &= issuerNameValidator.IsValid;
                if (!issuerNameValidator.IsValid)
                {
                    ValidationMessages.AddRange(issuerNameValidator.ValidationMessages);
                }
            }
        }
    }
}
