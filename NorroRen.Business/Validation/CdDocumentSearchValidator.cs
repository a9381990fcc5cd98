/*
 * Validates four date strings for a CD document search and records each error with a field key
 * alongside its message. Validate first checks the format of each non-empty string, then checks
 * that each from date is not after its to date. Neither _isValid nor the error list is reset by
 * Validate, so calling it twice on one instance accumulates both; a fresh instance gives a clean
 * result.
 */
using System;
using System.Collections.Generic;
using Emma.Config;
using NorroRen.BusinessModel.Validation;

namespace NorroRen.Business.Validation
{
    public class CdDocumentSearchValidator : IEmmaCdDocumentsSearchValidator
    {
        private readonly List<CriteriaValidationError> _validationMessages;
        /// <summary>
        /// Starts true and is only ever set to false.
        /// </summary>
        private bool _isValid = true;
        private readonly Comparer<DateTime?> _dateComparer = Comparer<DateTime?>.Default;

        public CdDocumentSearchValidator()
        {
            _validationMessages = new List<CriteriaValidationError>();
        }

        public bool IsValid
        {
            get { return _isValid; }
        }

        public List<CriteriaValidationError> ValidationMessages
        {
            get { return _validationMessages; }
        }

        /// <summary>
        /// Format errors are keyed to their own field, while both range errors are keyed to the
        /// matching 'to' field.
        /// </summary>
        public void Validate(string periodDtFrom,
                              string periodDtTo,
                              string postDtFrom,
                              string postDtTo)
        {
            ValidateDateString(periodDtFrom, "Period 'from' date", "#cdPeriodDateFrom");
            ValidateDateString(periodDtTo,   "Period 'to' date",   "#cdPeriodDateTo");

            ValidateDateString(postDtFrom,   "Posted 'from' date", "#cdPostedDateFrom");
            ValidateDateString(postDtTo,     "Posted 'to' date",   "#cdPostedDateTo");

            ValidatePeriodDateRanges(periodDtFrom, periodDtTo, "#cdPeriodDateTo");
            ValidatePostDateRanges  (postDtFrom,   postDtTo,   "#cdPostedDateTo");
        }

        private void ValidateDateString(string dateStringToValidate,
                                        string  displayName,
                                        string  fieldName)
        {
            DateTime dummyDate;
            // Null or empty input is accepted; only non-empty text that DateTime.TryParse rejects
            // adds an error.
            if (!string.IsNullOrEmpty(dateStringToValidate) && !DateTime.TryParse(dateStringToValidate, out dummyDate))
            {
                _isValid = false;
                ValidationMessages.Add(
                    new CriteriaValidationError
                    {
                        Field   = fieldName,
                        Message = string.Format("{0} is not in the correct date format.", displayName),
                    });
            }
        }

        private void ValidatePeriodDateRanges(string beginDate,
                                              string endDate,
                                              string fieldName)
        {
            var beginDt = ValueParser.ParseDate(beginDate);
            var endDt   = ValueParser.ParseDate(endDate);

            // Compares only when both parsed values are non-null; equal dates pass.
            if (beginDt != null &&
                endDt   != null &&
                _dateComparer.Compare(ValueParser.ParseDate(beginDt), ValueParser.ParseDate(endDt)) > 0)
            {
                _isValid = false;
                ValidationMessages.Add(new CriteriaValidationError()
                {
                    Field = fieldName,
                    Message = "Period 'from' date must be equal to or before 'to' date."
                });
            }
        }

        private void ValidatePostDateRanges(string beginDate,
                                            string endDate,
                                            string fieldName)
        {
            var beginDt = ValueParser.ParseDate(beginDate);
            var endDt   = ValueParser.ParseDate(endDate);

            // Same rule as the period range, for the posted dates.
            if (beginDt != null &&
                endDt   != null &&
                _dateComparer.Compare(ValueParser.ParseDate(beginDt), ValueParser.ParseDate(endDt)) > 0)
            {
                _isValid = false;
                ValidationMessages.Add(new CriteriaValidationError()
                {
                    Field = fieldName,
                    Message = "Posted 'from' date must be equal to or before 'to' date."
                });
            }
        }
    }
}
