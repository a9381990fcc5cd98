/*
 * Rejects keyword text by the same rules as the glossary term check, plus the search box's
 * placeholder prompt, with a shorter list of blocked fragments. Every failed rule adds a message,
 * and messages are cleared at the start of each call.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace NorroRen.Business.Validation
{
    public class KeywordValidator
    {
        /// <summary>
        /// Ignores case and matches anywhere in the text; only the first occurrence is named in the
        /// message.
        /// </summary>
        private static readonly Regex _sqlInjectionRegex = new Regex(@"--|DROP|SELECT|ALTER|CREATE|INSERT|UPDATE|DELETE|TRUNCATE|REPLACE|EXEC",
                                                                     RegexOptions.IgnoreCase | RegexOptions.Compiled);
        private static readonly Regex _sqlwildCardRegex = new Regex(@"^([\s]*[\%]+[\s]*)+$");

        private readonly List<string> _validationMessages;

        private bool _isValid = true;

        public KeywordValidator()
        {
            _validationMessages = new List<string>();
        }

        public void Validate(string validationTarget)
        {
            // State is reset per call: invalid with no messages until every rule passes.
            _isValid = false;
            _validationMessages.Clear();
            // validationTarget must not be null, since Length is read directly.
            if (validationTarget.Length < 3)
            {
                _validationMessages.Add("Keyword must have at least 3 characters.");
            }
            // Compared after trimming and lowercasing, so the placeholder text in any casing, with
            // surrounding spaces, is rejected.
            if (validationTarget.Trim().ToLower().Equals("enter cusip or name")) {
                _validationMessages.Add("Enter CUSIP or Name");
            }
            if (!Regex.IsMatch(validationTarget, @"^([a-zA-Z0-9\s,\&\\\/\.\-\%""]*)$") || _sqlwildCardRegex.Match(validationTarget).Success)
            {
                _validationMessages.Add("Only alphanumeric words and quoted phrases are permitted.");
            }
            Match match;
            if ((match = _sqlInjectionRegex.Match(validationTarget)).Success)
            {
                _validationMessages.Add(string.Format("\"{0}\" is an invalid search term.", match.Captures[0].Value));
            }

            if (_validationMessages.Count == 0)
            {
                _isValid = true;
            }
        }

        public bool IsValid
        {
            get { return _isValid; }
        }

        public List<string> ValidationMessages
        {
            get { return _validationMessages; }
        }
    }
}
