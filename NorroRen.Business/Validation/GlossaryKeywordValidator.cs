/*
 * Rejects search terms that are too short, contain characters outside a small allowed set, consist
 * only of percent signs and spaces, or contain any blocked fragment. Each failed rule adds one
 * message, and IsValid is true only when none did.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace NorroRen.Business.Validation
{
    /// <summary>
    /// Checks a free-text search term; each call starts with no messages.
    /// </summary>
    public class GlossaryKeywordValidator
    {
        /// <summary>
        /// Matches anywhere and ignores case, so "Selection" is rejected because it contains
        /// "Select"; only the first match is named in the message.
        /// </summary>
        private static readonly Regex _sqlInjectionRegex = new Regex(@"--|=|view_def.aspx|param=|class=|name=|<|>|href|HREF|DROP|SELECT|ALTER|CREATE|INSERT|UPDATE|DELETE|TRUNCATE|REPLACE|EXEC",
                                                                     RegexOptions.IgnoreCase | RegexOptions.Compiled);

        /// <summary>
        /// Matches when the whole term is percent signs with optional whitespace, such as "% %".
        /// </summary>
        private static readonly Regex _sqlwildCardRegex = new Regex(@"^([\s]*[\%]+[\s]*)+$");

        private readonly List<string> _validationMessages;

        private bool _isValid = true;

        public GlossaryKeywordValidator()
        {
            _validationMessages = new List<string>();
        }

        public void Validate(string validationTarget)
        {
            // _isValid stays false while checking and becomes true only if no rule added a
            // message.
            _isValid = false;
            _validationMessages.Clear();
            // validationTarget must not be null, since Length is read directly; whitespace counts
            // toward the 3 characters.
            if (validationTarget.Length < 3)
            {
                _validationMessages.Add("Search Term must have at least 3 characters.");
            }
            // Allowed characters are letters, digits, whitespace, comma, ampersand, backslash,
            // slash, period, hyphen, percent and double quote; an empty string matches this
            // pattern and is caught only by the length check.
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
