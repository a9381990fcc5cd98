using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using NorroRen.Business.Utility;
using NorroRen.Tests.Business;
using Xunit;

namespace NorroRen.Tests.Utility
{
    [EnUs]
    public class CusipNumberEncryptorTests
    {
        // A CUSIP in a URL stays readable across runs; anything not made by EncryptCusip passes through.
        [Fact]
        public void EncryptCusipRoundTrips()
        {
            // The ciphertext is fixed, so a CUSIP always encrypts to the same text from run to
            // run.
            var encrypted = "037833100".EncryptCusip();

            Assert.Equal("A3BC9C1848BB781407BB0A10E428131CE", encrypted);
            // Case does not matter on either side: lower-case input encrypts the same, and
            // lower-case ciphertext still decrypts.
            Assert.Equal(encrypted, "037833100".ToLower().EncryptCusip());
            Assert.Equal("037833100", encrypted.DecryptCusip());
            Assert.Equal("037833100", encrypted.ToLower().DecryptCusip());
        }

        [Theory]
        [InlineData("037833100", "037833100")]
        [InlineData("AZZ", "AZZ")]
        [InlineData(null, null)]
        public void DecryptCusipPassesOtherTextThrough(string text, string expected)
        {
            // Text that EncryptCusip did not produce comes back unchanged, null included.
            Assert.Equal(expected, text.DecryptCusip());
        }

        [Theory]
        [InlineData("AA+")]
        [InlineData("Baa1 *-")]
        public void EncryptRatingRoundTrips(string rating)
        {
            var encrypted = rating.EncryptRating();

            // Ratings of any length here encrypt to 32 characters.
            Assert.Equal(32, encrypted.Length);
            Assert.Equal(rating, encrypted.DecryptRating());
        }

        [Fact]
        public void EmptyRatingStaysEmpty()
        {
            // Empty stays empty when encrypting, and null stays null when decrypting.
            Assert.Equal("", "".EncryptRating());
            Assert.Null(((string)null).DecryptRating());
        }
    }

    [EnUs]
    public class FormattingTests
    {
        [Theory]
        [InlineData("1.25", "1.25 %")]
        [InlineData("100", "100 %")]
        [InlineData("100.5", "$100.50")]
        [InlineData("1234.5", "$1,234.50")]
        [InlineData(null, null)]
        public void UnderwriterSpread(string spread, string expected)
        {
            // InvariantCulture makes "1.25" parse the same under any thread culture.
            var value = spread == null ? (decimal?)null : decimal.Parse(spread, CultureInfo.InvariantCulture);

            // Values up to 100 are shown as percentages; above 100 as dollars with two decimals
            // and group separators.
            Assert.Equal(expected, UnderwriterSpreadUtil.GetFormatedUnderwriterSpread(value));
        }

        [Fact]
        public void FormatNullable()
        {
            // 1234.5 rounds up to $1,235 under this format; null gives "" rather than null.
            Assert.Equal("$1,235", ((double?)1234.5).FormatNullable("$#,##0"));
            Assert.Equal("06/12/2024", ((DateTime?)D.T("2024-06-12")).FormatNullable("MM/dd/yyyy"));
            Assert.Equal("", ((double?)null).FormatNullable("$#,##0"));
        }

        [Fact]
        public void HtmlLists()
        {
            var messages = new List<string> { "a", "b", "c" };

            Assert.Equal("<li>a</li><li>b</li><li>c</li>", HtmlListFormatter.FormatList(messages));
            // true, the default, builds li items; false joins with br tags and no trailing break.
            Assert.Equal("<li>a</li><li>b</li><li>c</li>", HtmlListFormatter.FormatList(messages, true));
            Assert.Equal("a<br/>b<br/>c", HtmlListFormatter.FormatList(messages, false));
            Assert.Equal("", HtmlListFormatter.FormatList(new List<string>(), false));
        }

        [Fact]
        public void StringHelpers()
        {
            // Any run of spaces, tabs and newlines collapses to one space.
            Assert.Equal("a b c", "a \t\n  b c".CleanupWhiteSpace());
            Assert.True("ABC".Contains("b", StringComparison.OrdinalIgnoreCase));
            Assert.False("ABC".Contains("b", StringComparison.Ordinal));
            // Input past the limit is cut to it; empty input becomes null rather than "".
            Assert.Equal("abc", B2BStringLengthMapper.GetValidStringFromInput("abcdef", 3));
            Assert.Equal("ab", B2BStringLengthMapper.GetValidStringFromInput("ab", 3));
            Assert.Null(B2BStringLengthMapper.GetValidStringFromInput("", 3));
        }

        [Fact]
        public void LargeStringsSplitInto32000ByteChunks()
        {
            var text = new string(Enumerable.Range(0, 40000).Select(i => (char)('a' + i % 26)).ToArray());

            var chunks = StringChunk.BreakLargeStringIntoChunks(text);

            // At two bytes per UTF-16 char a 32000-byte chunk holds 16000 chars, so 40000 chars
            // split 16000, 16000, 8000 and join back exactly.
            Assert.Equal(new[] { 16000, 16000, 8000 }, chunks.Select(c => c.Length));
            Assert.Equal(text, string.Concat(chunks));
        }

        // Nulls and empty strings sort last both ways; descending callers pass (y, x).
        [Fact]
        public void SortsWithNullsAtTheBottom()
        {
            var names = new List<string> { "b", null, "a", "" };
            names.Sort(CustomComparer.CompareAscNullAtBottom);
            // Ascending puts null before "" at the bottom.
            Assert.Equal(new[] { "a", "b", null, "" }, names);

            names = new List<string> { "b", null, "a" };
            // Descending callers swap the arguments, and nulls still sort last.
            names.Sort((x, y) => CustomComparer.CompareDescNullAtBottom(y, x));
            Assert.Equal(new[] { "b", "a", null }, names);

            var numbers = new List<int?> { 3, null, 1 };
            numbers.Sort((x, y) => CustomComparer.CompareAscNullAtBottom(x, y));
            Assert.Equal(new int?[] { 1, 3, null }, numbers);

            var dates = new List<DateTime?> { D.T("2020-01-01"), null, D.T("2021-01-01") };
            dates.Sort((x, y) => CustomComparer.CompareDescNullAtBottom(y, x));
            Assert.Equal(new DateTime?[] { D.T("2021-01-01"), D.T("2020-01-01"), null }, dates);
        }

        [Theory]
        [InlineData("john.doe@example.com", true)]
        [InlineData("o'brien+tag@mail.example.co.uk", true)]
        [InlineData("not an email", false)]
        [InlineData("mail john.doe@example.com", false)]
        [InlineData("john@localhost", false)]
        [InlineData("", false)]
        [InlineData(null, false)]
        public void EmailAddress(string address, bool valid)
        {
            // The whole string must be an address, so text around it fails, and a host with no dot
            // is refused.
            Assert.Equal(valid, EmailUtil.IsEmailAddressValid(address));
        }

        [Fact]
        public void GuidAndIssueHashIdFormats()
        {
            Assert.True(GuidHelper.IsGuid("3f2504e0-4f89-11d3-9a0c-0305e82c3301"));
            Assert.False(GuidHelper.IsGuid("tab1"));
            // An issue hash id is exactly 32 characters; 31 and null are refused.
            Assert.True(CustomComparer.IsIssueHashId(new string('F', 32)));
            Assert.False(CustomComparer.IsIssueHashId(new string('F', 31)));
            Assert.False(CustomComparer.IsIssueHashId(null));
        }

        [Theory]
        [InlineData(3, 10, true, true, 4)]
        [InlineData(3, 10, true, false, 2)]
        [InlineData(3, 10, false, true, 10)]
        [InlineData(3, 10, false, false, 0)]
        public void PageNumber(int page, int max, bool single, bool increment, int expected)
        {
            // Single steps move one page from the current one; otherwise increment jumps to max
            // and decrement to 0.
            Assert.Equal(expected, PageNumUtil.GetPageNum(page, max, single, increment));
        }

        [Fact]
        public void Partition()
        {
            var parts = new[] { 1, 2, 3, 4, 5 }.Partition(2).Select(p => p.ToArray()).ToArray();

            Assert.Equal(new[] { new[] { 1, 2 }, new[] { 3, 4 }, new[] { 5 } }, parts);
            // Order is kept and the last part may be short; empty input gives no parts at all.
            Assert.Empty(new int[0].Partition(3));
        }
    }

    [EnUs]
    public class HostServicesTests
    {
        // The up-level list comes from the UpLevelBrowsers setting.
        [Theory]
        [InlineData("Mozilla/5.0 (X11; Linux x86_64) Chrome/120.0 Safari/537.36", true)]
        [InlineData("Firefox/121.0", true)]
        [InlineData("Mozilla/4.0 (compatible; MSIE 6.0; Windows NT 5.1)", false)]
        public void UpLevelBrowser(string userAgent, bool upLevel)
        {
            Assert.Equal(upLevel, new BrowserCheck().UpLevelBrowser(userAgent));
        }

        [Fact]
        public void MemoryCacheKeepsValues()
        {
            AssertCache(new MemoryCache());
        }

        [Fact]
        public void SessionCacheKeepsValuesInTheSession()
        {
            // SessionCache needs a web context with a session; Reset runs in finally so later
            // tests never see this one.
            var context = WebHostKit.Start();
            try
            {
                AssertCache(new SessionCache());
                new SessionCache().Set("kept", "yes");
                // A value is stored in the session under the same key it was set with.
                Assert.Equal("yes", context.Session["kept"]);
            }
            finally
            {
                WebHostKit.Reset();
            }
        }

        private static void AssertCache(ICache cache)
        {
            cache.Set("k", "v");
            cache.Add("list", new List<int> { 1 });

            Assert.Equal("v", cache.Get<string>("k"));
            Assert.Equal(new[] { 1 }, cache.Get<List<int>>("list"));
            Assert.True(cache.Contains("k"));
            Assert.False(cache.Contains("x"));
            Assert.Null(cache.Get<string>("x"));

            cache.Set("k", "w");
            // Set overwrites an existing key, and the untyped Get reads it back.
            Assert.Equal("w", cache.Get("k"));
            cache.Remove("k");
            Assert.False(cache.Contains("k"));
        }

        [Fact]
        public void NamedLoggers()
        {
            var loggers = new EmmaLoggers();

            Assert.Equal("Exception", loggers.Exception.Logger.Name);
            Assert.Equal("Information", loggers.Information.Logger.Name);
            Assert.Equal("Audit", new Log4NetLogManager().GetLogger("Audit").Logger.Name);
        }

        [Fact]
        public void MoveToOverwritesTheTargetAndRemovesTheSource()
        {
            // A fresh temp directory per run keeps runs apart; it is deleted with its contents in
            // finally.
            var dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N")));
            try
            {
                var source = new FileInfo(Path.Combine(dir.FullName, "a.txt"));
                var target = new FileInfo(Path.Combine(dir.FullName, "b.txt"));
                File.WriteAllText(source.FullName, "new");
                File.WriteAllText(target.FullName, "old");

                // The target already exists; MoveTo must replace it, where File.Move would throw.
                FileUtil.MoveTo(source, target);

                Assert.False(File.Exists(source.FullName));
                Assert.Equal("new", File.ReadAllText(target.FullName));
            }
            finally
            {
                dir.Delete(true);
            }
        }
    }
}
