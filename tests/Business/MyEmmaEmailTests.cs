/*
 * Sends each account e-mail through MyEmmaEmailProcessor and reads the resulting .eml files from a
 * pickup folder under the program's base directory. Mail clears, counts and reads that folder. The
 * test constructor clears it, so a test sees only the messages it sent. Each case checks the
 * sender, the recipient, the subject, one filled body line and that no "[" remains in the message.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using GatewayContracts.EmmaAccountWS.Model;
using NorroRen.Business.Domain.Email;
using Xunit;

namespace NorroRen.Tests.Business
{
    /// <summary>The .eml files the e-mail jobs leave in the pickup folder (config/App.config: "mail" under the program).</summary>
    internal static class Mail
    {
        private static string Folder => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "mail");

        public static void Clear()
        {
            // A missing folder means nothing was sent yet, and checking first avoids
            // Directory.GetFiles throwing on a directory that does not exist.
            if (Directory.Exists(Folder))
                Array.ForEach(Directory.GetFiles(Folder), File.Delete);
        }

        /// <summary>The text of the one message sent since Clear (fails when there were more or none).</summary>
        public static string Single()
        {
            // Assert.Single fails when there are no messages and when there are several.
            return Assert.Single(All());
        }

        public static int Count => Directory.Exists(Folder) ? Directory.GetFiles(Folder).Length : 0;

        /// <summary>The text of each message sent since Clear.</summary>
        public static string[] All()
        {
            // One string per file, in the order Directory.GetFiles returns them.
            return Directory.Exists(Folder) ? Directory.GetFiles(Folder).Select(File.ReadAllText).ToArray() : new string[0];
        }

        /// <summary>The To address of each message sent since Clear, in order.</summary>
        public static string[] Recipients()
        {
            // Multiline lets ^ and $ match at each line, but $ stops before "\n" only, so the "\r"
            // of the CRLF line end has to be matched explicitly. The results are sorted, so
            // callers do not depend on file order.
            return All().Select(m => Regex.Match(m, "^To: (.*)\r$", RegexOptions.Multiline).Groups[1].Value).OrderBy(t => t).ToArray();
        }
    }

    // The MyEmma e-mails, each filled from its template and delivered to the pickup folder.
    public class MyEmmaEmailTests
    {
        public MyEmmaEmailTests()
        {
            // xUnit builds a new instance for each test, so the folder is emptied before every
            // case.
            Mail.Clear();
        }

        [Theory]
        [InlineData("confirm", "myemma@localhost", "Confirm your MyEMMA account", "Confirm your MyEMMA account u-7 by signing in at http://127.0.0.1:18080.")]
        [InlineData("legacy", "myemma@localhost", "Welcome to the new MyEMMA", "Your MyEMMA account u-7 has moved to the new MyEMMA at http://127.0.0.1:18080.")]
        [InlineData("expiry", "myemma@localhost", "Your MyEMMA account will expire", "Your MyEMMA account u-7 will expire unless you sign in at http://127.0.0.1:18080.")]
        [InlineData("pin", "myemma@localhost", "Reset your MyEMMA PIN", "Reset your MyEMMA PIN at http://127.0.0.1:18080/MarketActivity/PinReset.aspx?id=k-1.")]
        [InlineData("add529", "alerts@localhost", "MyEMMA 529 plan alert added", "Account u-7 now has an alert for the 529 plan Virginia 529.")]
        [InlineData("delete529", "alerts@localhost", "MyEMMA 529 plan alert removed", "Account u-7 no longer has an alert for the 529 plan Virginia 529.")]
        public void EachMessage_IsFilledFromItsTemplate_AndSentFromItsSender(string message, string from, string subject, string line)
        {
            var account = new EmmaAccount { AccountId = "u-7", Email = "ann@example.org" };
            var email = new MyEmmaEmailProcessor();

            switch (message)
            {
                case "confirm": email.SendConfirmationEmail(account); break;
                case "legacy": email.SendLegacyWelcome(account); break;
                case "expiry": email.SendAccountExpirationWarning(account); break;
                case "pin": email.SendForgotPINLink("k-1", "ann@example.org"); break;
                case "add529": email.SendAdd529Alert("Virginia 529", account); break;
                // The default branch covers the last InlineData case, delete529.
                default: email.SendDelete529Alert("Virginia 529", account); break;
            }

            var eml = Mail.Single();
            // Matching through "\r\n" makes sure the whole header value is compared, not just a
            // prefix.
            Assert.Contains("From: " + from + "\r\n", eml);
            Assert.Contains("To: ann@example.org\r\n", eml);
            Assert.Contains("Subject: " + subject + "\r\n", eml);
            Assert.Contains(line, eml);
            Assert.Contains("202-555-0100", eml);
            Assert.DoesNotContain("[", eml);
        }

        [Fact]
        public void AddressChanged_GoesToTheNewAddress_AndTheOldOne()
        {
            // An address change sends two messages, one to the new address and one to the old one.
            new MyEmmaEmailProcessor().SendEmailAddressChanged(new EmmaAccount { AccountId = "u-7", Email = "ann@example.org" }, "ann@old.org");

            // Recipients are sorted, so this order holds whichever message was written first.
            Assert.Equal(new[] { "ann@example.org", "ann@old.org" }, Mail.Recipients());
            Assert.All(Mail.All(), eml =>
            {
                Assert.Contains("From: myemma@localhost\r\n", eml);
                Assert.Contains("Subject: Your MyEMMA e-mail address has changed\r\n", eml);
                Assert.Contains("Your MyEMMA e-mail address is now ann@example.org.", eml);
                Assert.Contains("202-555-0100", eml);
                Assert.DoesNotContain("[", eml);
            });
        }
    }
}
