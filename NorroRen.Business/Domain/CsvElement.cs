using System;
using System.Collections.Generic;
using System.Text;

using System.Linq;

namespace NorroRen.Business.Domain
{
    /// <summary>
    /// One CSV row held as a list of field strings.
    /// </summary>
    public class CsvElement : List<string>
    {
        public string Serialize()
        {
            // Null fields are written as empty ones, so later fields keep their columns.
            for (var i = 0; i < Count; i++)
                if (this[i] == null)
                    this[i] = string.Empty;
            var sb = new StringBuilder();
            for (var i = 0; i < Count; i++)
            {
                var value = this[i];
                // Only fields containing a comma or quote are wrapped. Inner quotes are doubled,
                // for example a"b becomes "a""b".
                if (this[i].Contains(",") || this[i].Contains("\""))
                    value = "\"" + this[i].Replace("\"", "\"\"") + "\"";
                sb.Append(value);
                if (i < Count - 1)
                    sb.Append(',');
            }
            // Every serialized row ends with the platform newline, so rows can be appended
            // directly.
            sb.Append(Environment.NewLine);
            return sb.ToString();
        }

        /// <summary>
        /// A quote toggles whether commas split fields, and the quote itself is not kept, except
        /// that a doubled quote inside a quoted field yields one quote character. An
        /// empty string yields no fields, and "a," yields "a" and "".
        /// </summary>
        public CsvElement(string csv)
        {
            var sb = new StringBuilder();
            var hold = false;
            var chars = csv.ToArray();
            for (var i = 0; i < chars.Length; i++)
            {
                var c = chars[i];
                if (c == '"')
                {
                    if (hold && i + 1 < chars.Length && chars[i + 1] == '"')
                    {
                        sb.Append('"');
                        i++;
                    }
                    else
                        hold = !hold;
                }
                else if (c == ',' && !hold)
                {
                    Add(sb.ToString());
                    sb.Length = 0;
                }
                else
                {
                    sb.Append(c);
                }
                if (i == chars.Length - 1)
                    Add(sb.ToString());
            }
        }

        public CsvElement() { }
    }
}
