/*
 * Checks that a string holds only letters, digits, whitespace, commas, ampersands, periods and
 * hyphens, keeping messages on the instance and deriving validity from them.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace NorroRen.Business.Validation
{
    public class SearchStringValidator
    {
        private readonly List<string> _validationMessages;

        public SearchStringValidator()
        {
            _validationMessages = new List<string>();
        }

        public bool IsValid
        {
            get { return _validationMessages.Count == 0; }
        }

        public List<string> ValidationMessages
        {
            get { return _validationMessages; }
        }

        /// <summary>
        /// Messages are never cleared, so after one failure this instance returns false for every
        /// later string too; an empty string passes.
        /// </summary>
        public bool Validate(string theString)
        {
            if (!Regex.IsMatch(theString, @"^([a-zA-Z0-9\s,\&\.\-]*)$"))
            {
                _validationMessages.Add("Only alphanumeric words are permitted.");
            }
            return _validationMessages.Count == 0;
        }
    }
}
