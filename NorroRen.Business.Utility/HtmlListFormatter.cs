namespace NorroRen.Business.Utility
{
    using System.Collections.Generic;
    using System.Text;

    /// <summary>
    ///     The html list formatter.
    /// </summary>
    public static class HtmlListFormatter
    {
        /// <summary>
        ///     Format a string of Known HTML Tags into a single string <br/> Messages to be htmlencoded
        /// </summary>
        /// <param name="messages">
        ///     The messages.
        /// </param>
        /// <returns>
        ///     The <see cref="string" />.
        /// </returns>
        public static string FormatList(IEnumerable<string> messages)
        {
            var sb = new StringBuilder();
            foreach (var message in messages)
            {
                // Messages are inserted as-is, without HTML encoding, and no enclosing list tag is
                // added.
                sb.Append(string.Format("<li>{0}</li>", message));
            }

            return sb.ToString();
        }

        /// <summary>
        /// The format list.
        /// </summary>
        /// <param name="messages">
        /// The messages.
        /// </param>
        /// <param name="useBullets">
        /// The use bullets.
        /// </param>
        /// <returns>
        /// The <see cref="string"/>.
        /// </returns>
        public static string FormatList(IList<string> messages, bool useBullets)
        {
            if (!useBullets)
            {
                var sb = new StringBuilder();
                var i = messages.Count;

                foreach (var message in messages)
                {
                    sb.Append(string.Format("{0}", message));

                    // i counts the messages left, so "<br/>" goes only between items: "a", "b",
                    // "c" become "a<br/>b<br/>c".
                    if (--i > 0)
                    {
                        sb.Append("<br/>");
                    }
                }

                return sb.ToString();
            }

            // With bullets, every message becomes an "<li>" item.
            return FormatList(messages);
        }
    }
}
