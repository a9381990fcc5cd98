/*
 * Parses date strings against the current UI culture's short date pattern plus four fixed
 * month-first patterns using dashes or dots. Validate records failures on the instance, setting
 * IsValid false and adding a message worded from ValidationScreenElementMap when the key is known.
 * ValidateDate and ValidateDateRange instead return a result and append SearchValidationMessage
 * entries to a list the caller supplies. Instance state only ever moves from valid to invalid.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using NorroRen.BusinessModel.Validation;

namespace NorroRen.Business.Validation
{
    public class DateValidator
    {
        private readonly List<string> _validationMessages;

        private bool _isValid = true;

        public DateValidator()
        {
            _validationMessages = new List<string>();
        }

        /// <summary>
        /// A required field that is empty fails; an optional empty field passes untouched; a
        /// non-empty value must match one of the formats exactly.
        /// </summary>
        public void Validate(string validationTarget, string mapKey, bool isRequired = false)
        {
            if (isRequired && string.IsNullOrEmpty(validationTarget))
            {
                _isValid = false;
                _validationMessages.Add(ValidationMessage(mapKey));
            }
            else
            {
                if (!string.IsNullOrEmpty(validationTarget))
                {
                    DateTime date;
                    // "d" is the UI culture's short date pattern; the other four put the month
                    // first, separated by dashes or dots, with one- or two-digit month and day and
                    // a four-digit year.
                    string[] formats = { "d", "MM-dd-yyyy", "MM.dd.yyyy", "M-d-yyyy", "M.d.yyyy" };
                    if (
                        !DateTime.TryParseExact(validationTarget, formats, Thread.CurrentThread.CurrentUICulture,
                                                DateTimeStyles.None, out date))
                    {
                        _isValid = false;
                        _validationMessages.Add(ValidationMessage(mapKey));
                    }
                }
            }
        }

        public bool IsValid
        {
            get { return _isValid; }
        }

        private static string ValidationMessage(string mapKey)
        {
            // Falls back to a generic message when mapKey is null or not in the map, so an unknown
            // key never causes a failed lookup.
            if (mapKey == null || !ValidationScreenElementMap.MapInstance.ContainsKey(mapKey))
            {
                return "Date specified in incorrect format.";
            }
            return string.Format("{0} not a correct date format.", ValidationScreenElementMap.MapInstance[mapKey]);
        }

        public List<string> ValidationMessages
        {
            get { return _validationMessages; }
        }

        public DateTime? ValidateDate(string date, string validationfield,
            ref List<SearchValidationMessage> messages, string validationMsg = "invalid date")
        {
            // Returns null both for empty input and for text that fails to parse; only a failure
            // adds a message, and only when messages is not null, so callers tell the two cases
            // apart by the list.
            if (!string.IsNullOrEmpty(date))
            {
                DateTime parsedDate;
                string[] formats = { "d", "MM-dd-yyyy", "MM.dd.yyyy", "M-d-yyyy", "M.d.yyyy" };
                if (!DateTime.TryParseExact(date, formats, Thread.CurrentThread.CurrentUICulture, DateTimeStyles.None,
                                            out parsedDate))
                {
                    if (messages != null)
                    {
                        messages.Add(new SearchValidationMessage()
                        {
                            ValidationField = validationfield,
                            ValidationMessage =
                                validationMsg
                        });
                    }
                    return null;
                }
                return parsedDate;
            }
            return null;
        }

        /// <summary>
        ///     Does not check boundaries. This should be set elsewhere since those dates are full time values.
        /// </summary>
        public bool ValidateDateRange(DateTime? beginValue, DateTime? endValue,
            string validationField, string field, ref List<SearchValidationMessage> messages)
        {
            // Returns false when either value is missing without adding a message, so false does
            // not always mean the order is wrong. Equal values pass. With field "Maturity" the
            // message reads 'Maturity Date From' cannot be later than 'Maturity Date To'.
            if (beginValue.HasValue && endValue.HasValue)
            {
                if ((endValue < beginValue))
                {
                    if (messages != null)
                    {
                        messages.Add(new SearchValidationMessage
                            {ValidationField = validationField, ValidationMessage = string.Format("'{0} Date From' cannot be later than '{0} Date To'", field) });
                    }
                    return false;
                }
                return true;
            }
            return false;
        }
    }
}
