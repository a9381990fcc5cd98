/*
 * Breaks a search expression into terms. The regex matches quoted phrases or bare words, and
 * ParseTerms strips the quote marks from each match.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace NorroRen.BusinessModel.Model.Search
{
    public class SearchExpressionRegex : Regex
    {
        /// <summary>
        /// Quotes can be straight double quotes or Unicode opening and closing quote marks. A bare
        /// term may contain dots but must end in a word character, so "A.B. TOWN" yields "A.B" and
        /// "TOWN".
        /// </summary>
        public SearchExpressionRegex() : base(
            pattern:
            @"(?#Match quoted phrase including quotes)
(([\p{Pi}""])([^\p{Pf}""]*)([\p{Pf}""]))
|
(?# Match unquoted terms - breaking on punctuation and/or whitespace)
[\w\.]*\w",
            options:
            RegexOptions.Compiled
            | RegexOptions.IgnorePatternWhitespace
            | RegexOptions.ExplicitCapture)
        {
        }
    }

    public static class SearchTermParser
    {
        public static List<string> ParseTerms(string expression)
        {
            // remove any ampersands
            string noAmps = expression.Replace("&", " ");

            List<string> terms = new List<string>();
            // Ampersands were turned into spaces first, so "A&B" gives two terms. Under
            // ExplicitCapture each match holds only its whole-match capture.
            MatchCollection matches = (new SearchExpressionRegex()).Matches(noAmps);
            foreach (Match match in matches)
            {
                foreach (Capture c in match.Captures)
                {
                    terms.Add(Regex.Replace(c.Value, @"[\p{Pi}\p{Pf}""]", string.Empty));
                }
            }

            return terms;
        }
    }
}
