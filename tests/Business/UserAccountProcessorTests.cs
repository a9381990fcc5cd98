/*
 * Drives UserAccountProcessor through its default constructor, with account and data services
 * started by StandInHost that answer scripted calls and record each call for SentTo. WebHostKit
 * supplies a current request with session and cookies, and Mail reads the sent messages. Each test
 * scripts answers, calls one processor method with _ui collecting the error and message texts,
 * then checks the service calls, the session account, the response cookies and the mail. Dispose
 * resets the web host, so no request context carries into the next test.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Web;
using Emma.Config;
using GatewayContracts.EmmaAccountWS.Model;
using NorroRen.Business.Domain;
using NorroRen.Business.Domain.MyEmma;
using NorroRen.BusinessModel.Model;
using NorroRen.BusinessModel.Model.Alerts;
using StandIns.Services;
using Xunit;
using static NorroRen.Tests.DataAccess.Kit;

namespace NorroRen.Tests.Business
{
    // The MyEmma account lifecycle through UserAccountProcessor's default constructor: the account,
    // MyEmma data and feedback stand-in services, the stand-in database, a real request with its session
    // and cookies, and the e-mail pickup folder.
    [EnUs]
    public class UserAccountProcessorTests : IDisposable
    {
        /// <summary>
        /// The complexity error shared by the rejected password cases.
        /// </summary>
        private const string Complexity = "The password entered does not meet the complexity requirements.";
        /// <summary>
        /// Field initializers run for each test instance, so every test gets freshly started
        /// services with no recorded calls.
        /// </summary>
        private readonly EmmaAccountStandIn _accounts = StandInHost.Start<EmmaAccountStandIn>();
        private readonly MyEmmaDataStandIn _data = StandInHost.Start<MyEmmaDataStandIn>();
        private readonly MsgReceiver _ui = new MsgReceiver();

        public UserAccountProcessorTests()
        {
            // The request arrives with a meacctae cookie, so a test can check that sign-up or
            // deactivation expires it.
            WebHostKit.Start("http://emma.example.org/", new HttpCookie("meacctae", "old"));
            Mail.Clear();
        }

        public void Dispose()
        {
            WebHostKit.Reset();
        }

        private static EmmaAccount SignedIn(string email = "ann@old.org")
        {
            var account = new EmmaAccount { AccountId = "u-7", Email = email };
            // Storing the account through CurrentMyEmmaAccount puts it in the session, as a
            // signed-in user would have it.
            new CurrentMyEmmaAccount().EmmaAccount = account;
            return account;
        }

        /// <summary>The account id the next request, carrying the cookies this response set, is signed in as.</summary>
        private static string NextRequestAccountId()
        {
            // Moves the response's meacctse value into a new request and reads the id back,
            // proving that the cookie really signs in the next request.
            var sent = HttpContext.Current.Response.Cookies;
            WebHostKit.Start("http://emma.example.org/", new HttpCookie("meacctse", sent["meacctse"].Value));
            return new UserAccountCookieManager().GetEmmaAccountId();
        }

        [Fact]
        public void SignUp_RegistersANewAccount_SignsItIn_AndSendsTheConfirmation()
        {
            // A null answer means no account uses the address.
            _accounts.Answer("EmailInUse", null);
            var user = new EmmaAccount { AccountId = "mine", Email = "ann@example.org", Pin = "abc123!@", AccountRole = "Investor" };

            Assert.True(new UserAccountProcessor().SignUpUser(user, false, _ui, "p"));

            var registered = (EmmaAccount)_accounts.SentTo("RegisterUser")[0].Args[0];
            // The caller's "mine" id is replaced by a newly made GUID before registration.
            Assert.True(Guid.TryParse(registered.AccountId, out _));
            Assert.Equal(new[] { "ann@example.org", "abc123!@" }, new[] { registered.Email, registered.Pin });
            Assert.Equal(new object[] { registered.AccountId, "ann@example.org", "Investor" }, _data.SentTo("UpdateUserDomainDetails")[0].Args);
            // The caller's object has its PIN cleared after registration, while the registered
            // copy kept it.
            Assert.Null(user.Pin);
            Assert.Same(user, HttpContext.Current.Session["emmaAccount"]);
            // An expiry before today tells the browser to drop the old meacctae cookie.
            Assert.True(WebHostKit.Sent("meacctae").Expires < DateTime.Today);
            Assert.Contains("Subject: Confirm your MyEMMA account", Mail.Single());
            Assert.Equal(registered.AccountId, NextRequestAccountId());
        }

        [Theory]
        [InlineData(true, null)]
        [InlineData(false, "Email is already in use for a different account.")]
        public void SignUp_WithAnAddressInUse_AdoptsALegacyAccount_OrRefuses(bool legacy, string error)
        {
            // The address belongs to old-1, and GetUser reports whether that account is a legacy
            // account.
            _accounts.Answer("EmailInUse", "old-1").Answer("GetUser", new EmmaAccount { AccountId = "old-1", IsLegacyUser = legacy });
            var user = new EmmaAccount { Email = "ann@example.org", Pin = "abc123!@" };

            Assert.False(new UserAccountProcessor().SignUpUser(user, true, _ui, ""));

            // A legacy owner is adopted: the user takes id old-1 and no error is set. Otherwise
            // the id stays null and the in-use error is shown. Both cases return false and
            // register nothing.
            Assert.Equal(new object[] { legacy, legacy ? "old-1" : null, error }, new object[] { user.IsLegacyUser, user.AccountId, _ui.Error });
            Assert.Empty(_accounts.SentTo("RegisterUser"));
        }

        /// <summary>
        /// abc123!@ has lower, digit and symbol, three classes. "password" has one class and
        /// 12345!@# has two. "Abc 12!xyz" fails only on its space, and Ab1!xyz on its 7 characters.
        /// The 16-character case gets its own length message.
        /// </summary>
        [Theory]
        [InlineData("abc123!@", null)]
        [InlineData("Abcdefg1", null)]
        [InlineData("ABC123!@", null)]
        [InlineData("password", Complexity)]
        [InlineData("12345!@#", Complexity)]
        [InlineData("Abc 12!xyz", Complexity)]
        [InlineData("Ab1!xyz", Complexity)]
        [InlineData("Abcdefgh1234567!", "The length of the password cannot exceed 15 characters.")]
        public void Passwords_Need8To15PrintableCharacters_From3Of4Classes(string pin, string error)
        {
            // ResetPin is used because it validates the new password; the key resolves to u-7.
            _accounts.Answer("GetUserAccountIdByTemporaryKey", "u-7");

            Assert.Equal(error == null, new UserAccountProcessor().ResetPin("k-1", pin, _ui, ""));

            Assert.Equal(error, _ui.Error);
        }

        [Fact]
        public void LegacySignUp_ConvertsTheAccount_AndRemembersItUntilTheAttestationExpires()
        {
            var user = new EmmaAccount { AccountId = "old-1", Email = "ann@example.org", Pin = "abc123!@", IsLegacyUser = true, RoleAttestationDate = D.T("2024-03-01"), UpdateUser = "web", UpdateDate = D.T("2024-06-12") };

            Assert.True(new UserAccountProcessor().SignUpLegacyUser(user, true, _ui, ""));

            // The account is written back with its legacy flag cleared.
            Assert.False(((EmmaAccount)_accounts.SentTo("UpdateUser")[0].Args[0]).IsLegacyUser);
            // UpdatePin receives the id, the new PIN, and the update user and date taken from the
            // account object.
            Assert.Equal(new object[] { "old-1", "abc123!@", "web", D.T("2024-06-12") }, _accounts.SentTo("UpdatePin")[0].Args);
            // The remembered-account cookie lasts until one year after RoleAttestationDate.
            Assert.Equal(D.T("2025-03-01"), WebHostKit.Sent("meacctae").Expires);
            Assert.Contains("Subject: Welcome to the new MyEMMA", Mail.Single());
        }

        [Theory]
        [InlineData("2024-03-01", "2025-03-01")]
        [InlineData(null, null)]
        public void SignIn_VerifiesThePin_AndRemembersTheUserUntilTheAttestationExpires(string attested, string expires)
        {
            _accounts.Answer("VerifyPin", "u-7").Answer("GetUser", new EmmaAccount { AccountId = "u-7", RoleAttestationDate = D.N(attested) });
            var processor = new UserAccountProcessor();

            // Padded inputs check trimming: VerifyPin receives the bare email and PIN. The true
            // argument asks to remember the user.
            processor.SignInUser(processor.VerifyUser(" ann@example.org ", " abc123!@ ", _ui, ""), true);

            // The first argument is null because signing in identifies the account by email, not
            // by id.
            Assert.Equal(new object[] { null, "ann@example.org", "abc123!@" }, _accounts.SentTo("VerifyPin")[0].Args);
            Assert.Equal("u-7", new CurrentMyEmmaAccount().EmmaAccountUserId);
            // Without an attestation date, the cookie expires one year from today.
            Assert.Equal(D.N(expires) ?? DateTime.Today.AddYears(1), WebHostKit.Sent("meacctae").Expires);
            Assert.Null(WebHostKit.Sent("meacctse"));
        }

        [Fact]
        public void SignIn_WithAWrongPin_GivesTheSignInMessage()
        {
            // An empty account id from VerifyPin counts as a failed sign-in.
            _accounts.Answer("VerifyPin", "");

            Assert.Null(new UserAccountProcessor().VerifyUser("ann@example.org", "abc123!@", _ui, ""));

            Assert.Equal("Sign In failed, either the Email or Password is not correct.", _ui.Error);
            // No account is fetched after a failed PIN check.
            Assert.Empty(_accounts.SentTo("GetUser"));
        }

        [Theory]
        [InlineData(null, "Newpass1!", "Old Password does not match existing Password for account.")]
        [InlineData("u-7", "Oldpass1!", "New Password cannot match Old Password.")]
        [InlineData("u-7", "Newpass1!", null)]
        public void SavePin_NeedsTheOldPin_AndANewOne(string verified, string newPin, string error)
        {
            SignedIn();
            _accounts.Answer("VerifyPin", verified);

            // The old PIN is trimmed and checked against the signed-in id, with a null email, as
            // the VerifyPin assertion below shows.
            Assert.Equal(error == null, new UserAccountProcessor().SavePin(" Oldpass1! ", newPin, _ui, ""));

            Assert.Equal(new object[] { "u-7", null, "Oldpass1!" }, _accounts.SentTo("VerifyPin")[0].Args);
            Assert.Equal(error, _ui.Error);
            Assert.Equal(error == null ? "Password successfully updated." : null, _ui.Message);
            // A save sends one UpdatePin with the id, the new PIN and "EMMA" as update user. A
            // refused save sends none.
            Assert.Equal(error == null ? new[] { "u-7/Newpass1!/EMMA" } : new string[0], _accounts.SentTo("UpdatePin").Select(c => c.Args[0] + "/" + c.Args[1] + "/" + c.Args[2]));
        }

        [Fact]
        public void SaveEmail_UpdatesTheAccount_TellsTheNewAndTheOldAddress_AndRefreshesTheSession()
        {
            SignedIn();
            // GetUser returns the stored account; its role is reused when the domain details are
            // updated.
            _accounts.Answer("GetUser", new EmmaAccount { AccountId = "u-7", Email = "ann@old.org", AccountRole = "Investor" });

            Assert.True(new UserAccountProcessor().SaveEmail(" ann@new.org ", _ui));

            var updated = (EmmaAccount)_accounts.SentTo("UpdateUser")[0].Args[0];
            Assert.Equal(new[] { "ann@new.org", "EMMA" }, new[] { updated.Email, updated.UpdateUser });
            Assert.Equal(new[] { "ann@new.org", "ann@old.org" }, Mail.Recipients());
            // The session copy now has the new address without a new sign-in.
            Assert.Equal("ann@new.org", new CurrentMyEmmaAccount().EmmaAccount.Email);
            Assert.Equal(new object[] { "u-7", "ann@new.org", "Investor" }, _data.SentTo("UpdateUserDomainDetails")[0].Args);
            Assert.Equal("Email successfully updated.", _ui.Message);
        }

        /// <summary>
        /// Row 1 differs from the old address only in case and is refused, so the compare ignores
        /// case. Row 3 is used by u-9 and is refused, while row 4 is used by u-7 itself and passes.
        /// With reason INDVIDUAL, row 4 neither joins nor moves. Row 5 changes the name but keeps
        /// the domain under another case and does neither. Grouped alone joins, and lower alone
        /// moves.
        /// </summary>
        [Theory]
        [InlineData("ANN@old.org", "u-7", null, null, false, false, false, false, false, "New email address is the same as previous email address.")]
        [InlineData("ann@new.org", null, null, null, false, false, false, false, false, "Password is not valid.")]
        [InlineData("ann@new.org", "u-7", "u-9", null, false, false, false, false, false, "Email is already in use for a different account.")]
        [InlineData("ann@new.org", "u-7", "u-7", "INDVIDUAL", true, true, true, false, false, null)]
        [InlineData("bob@OLD.org", "u-7", null, "PROGRAM", true, true, true, false, false, null)]
        [InlineData("ann@new.org", "u-7", null, "PROGRAM", true, false, true, true, false, null)]
        [InlineData("ann@new.org", "u-7", null, "PROGRAM", false, true, true, false, true, null)]
        [InlineData("ann@new.org", "u-7", null, "PROGRAM", false, false, true, false, false, null)]
        public void EmailChange_IsCheckedForPin_Use_GroupedDomain_AndLowerLimit(string newEmail, string verified, string inUse, string reason,
            bool grouped, bool lower, bool ok, bool join, bool move, string error)
        {
            SignedIn();
            _accounts.Answer("GetUser", new EmmaAccount { AccountId = "u-7", Email = "ann@old.org" }).Answer("VerifyPin", verified).Answer("EmailInUse", inUse);
            _data.Answer("GetUserCusipAlertLimit", new CusipAlertLimit { Reason = reason }).Answer("IsDomainGrouped", grouped).Answer("IsMoveToLowerLimit", lower);

            var result = new UserAccountProcessor().ValidateEmailChange(newEmail, " abc123!@ ", _ui, out var joinGroupedDomain, out var moveToLowerLimit);

            Assert.Equal(new object[] { ok, join, move, error }, new object[] { result, joinGroupedDomain, moveToLowerLimit, _ui.Error });
            // The lower-limit check receives the new email, null and the account id.
            if (move)
                Assert.Equal(new object[] { "ann@new.org", null, "u-7" }, _data.SentTo("IsMoveToLowerLimit")[0].Args);
        }

        [Theory]
        [InlineData(10, 4, "GROUPED DOMAIN", "6/10")]
        [InlineData(3, 5, "GROUPED DOMAIN", "0/3")]
        [InlineData(10, 4, "INDVIDUAL", "")]
        [InlineData(-1, 0, "GROUPED DOMAIN", "")]
        public void GroupCusipLimit_IsWhatIsLeftOfAGroupedDomainsLimit(int limit, int grouped, string reason, string expected)
        {
            // GroupedCusips holds `grouped` null entries; only its count matters.
            _data.Answer("GetUserCusipAlertLimit", new CusipAlertLimit { CusipLimit = limit, Reason = reason, GroupedCusips = new List<string>(new string[grouped]) });

            var limits = new UserAccountProcessor().GetGroupCusipLimit(new EmmaAccount { AccountId = "u-7" }, _ui);

            // Limit 10 with 4 used leaves 6 of 10. Limit 3 with 5 used gives 0, not -2. An
            // individual reason, or the -1 limit, gives an empty list.
            Assert.Equal(expected, string.Join(",", limits.ConvertAll(l => l.CusipCount + "/" + l.CusipLimit)));
            Assert.Equal("u-7", _data.SentTo("GetUserCusipAlertLimit")[0].Args[0]);
        }

        [Fact]
        public void AlertLimits_AskTheDataService_AndAlertsAreDeletedOneGroupAtATime()
        {
            SignedIn();
            _accounts.Answer("GetUser", new EmmaAccount { AccountId = "u-7" });
            // Three alerts in two groups, G1 twice, then G2.
            _data.Answer("IsMoveToLowerLimit", true).Answer("GetCusipAlerts", new List<AlertRegistration> { new AlertRegistration { GroupId = "G1" }, new AlertRegistration { GroupId = "G1" }, new AlertRegistration { GroupId = "G2" } });
            var processor = new UserAccountProcessor();

            Assert.True(processor.GetLowerLimitInd(_ui, "Investor"));
            Assert.True(processor.DeleteCusipAlerts("u-7", _ui));

            // The lower-limit check receives a null email, the role and the account id.
            Assert.Equal(new object[] { null, "Investor", "u-7" }, _data.SentTo("IsMoveToLowerLimit")[0].Args);
            // Each group is deleted once, in first-seen order, even though G1 has two alerts.
            Assert.Equal(new[] { "G1", "G2" }, _data.SentTo("DeleteCusipAlertGroup").Select(c => c.Args[1]));
        }

        [Theory]
        [InlineData("u-7", false, true, null)]
        [InlineData("u-8", false, true, null)]
        [InlineData("u-7", true, false, "You are already confirmed in MyEMMA.")]
        public void ConfirmAccount_ConfirmsOnce_AndRefreshesOnlyTheSignedInAccount(string id, bool confirmed, bool ok, string error)
        {
            // The signed-in account is u-7, so the u-8 case confirms another account.
            SignedIn();
            _accounts.Answer("GetUser", new EmmaAccount { AccountId = id, Email = "ann@old.org", IsConfirmed = confirmed });

            Assert.Equal(ok, new UserAccountProcessor().ConfirmAccount(id, _ui, ""));

            Assert.Equal(error, _ui.Error);
            Assert.Equal(ok ? id : null, ok ? (string)_accounts.SentTo("ConfirmAccount")[0].Args[0] : null);
            // The session flag changes only when the confirmed id is the signed-in one. An already
            // confirmed account is refused without a ConfirmAccount call.
            Assert.Equal(ok && id == "u-7", new CurrentMyEmmaAccount().EmmaAccount.IsConfirmed);
            Assert.Equal(ok ? "Your email address (ann@old.org) for MyEMMA has been confirmed." : null, _ui.Message);
        }

        [Fact]
        public void ProfileAndAttestation_AreSavedToTheAccountAndDataServices()
        {
            SignedIn();
            // The stored account has state NY, which SaveProfile then replaces.
            _accounts.Answer("GetUser", new EmmaAccount { AccountId = "u-7", State = "NY" });
            var processor = new UserAccountProcessor();

            Assert.True(processor.SaveProfile("VA", "Investor", _ui, ""));
            Assert.True(processor.SaveAttestation(new EmmaAccount { AccountId = "u-7", Email = "ann@old.org", AccountRole = "Issuer", RoleAttestationDate = D.T("2024-06-12") }, _ui, ""));

            var profile = (EmmaAccount)_accounts.SentTo("UpdateUser")[0].Args[0];
            Assert.Equal(new[] { "VA", "Investor", "EMMA" }, new[] { profile.State, profile.AccountRole, profile.UpdateUser });
            Assert.Equal("VA", new CurrentMyEmmaAccount().EmmaAccount.State);
            Assert.Equal(D.T("2024-06-12"), ((EmmaAccount)_accounts.SentTo("SaveAttestation")[0].Args[0]).RoleAttestationDate);
            // The domain details come from the account passed to SaveAttestation, not from the
            // session.
            Assert.Equal(new object[] { "u-7", "ann@old.org", "Issuer" }, _data.SentTo("UpdateUserDomainDetails")[0].Args);
        }

        [Theory]
        [InlineData("disable", "MYEMMA UPDATE PANEL", "User unsubscribed, reason given: Too many e-mails")]
        [InlineData("legacy", "LEGACY USER SIGNUP", "Legacy user unsubscribed, reason given: Too many e-mails")]
        public void Deactivate_SavesTheReason_DeletesTheAccount_AndSignsOut(string uiParam, string page, string message)
        {
            // The feedback service is started only here, the one test that needs it.
            var tds = StandInHost.Start<EmmaTdsStandIn>();
            SignedIn();
            _accounts.Answer("GetUser", new EmmaAccount { AccountId = "u-7", Email = "ann@old.org" });

            Assert.True(new UserAccountProcessor().DeactivateAccount("u-7", "Too many e-mails", _ui, uiParam));

            var feedback = (UserFeedBack)tds.SentTo("SaveUserFeedBack")[0].Args[0];
            // uiParam "legacy" changes the site page and the message wording. Any other value
            // takes the update-panel texts.
            Assert.Equal(new object[] { "ann@old.org", page, message, "Other", false }, new object[] { feedback.EmailAddress, feedback.SitePage, feedback.Message, feedback.Subject, feedback.MayContactFlag });
            Assert.Equal("u-7", _accounts.SentTo("DeleteUser")[0].Args[0]);
            Assert.Equal("u-7", _data.SentTo("DeleteUserProfile")[0].Args[0]);
            // Deactivation also signs out: the session account is cleared and the
            // remembered-account cookie is expired.
            Assert.Null(new CurrentMyEmmaAccount().EmmaAccount);
            Assert.True(WebHostKit.Sent("meacctae").Expires < DateTime.Today);
            Assert.Equal("User account deactivated.", _ui.Message);
        }

        [Fact]
        public void PinReset_MailsALinkWithANewKey_ThatSetsThePinOnce()
        {
            _accounts.Answer("EmailInUse", "u-7").Answer("GetUserAccountIdByTemporaryKey", "u-7");
            var processor = new UserAccountProcessor();

            Assert.True(processor.SendPinResetEmail(" ann@example.org ", _ui, ""));
            // The processor makes the key itself, and the test reads it from the first
            // SaveUserTemporaryKey call.
            var key = (string)_accounts.SentTo("SaveUserTemporaryKey")[0].Args[1];
            Assert.True(processor.ResetPin(key, "Newpass1!", _ui, ""));

            Assert.Equal("ann@example.org", _accounts.SentTo("EmailInUse")[0].Args[0]);
            Assert.Contains("PinReset.aspx?id=" + key + ".", Mail.Single());
            Assert.Equal(key, _accounts.SentTo("GetUserAccountIdByTemporaryKey")[0].Args[0]);
            Assert.Equal("u-7/Newpass1!/EMMA", string.Join("/", _accounts.SentTo("UpdatePin")[0].Args.Take(3)));
            // The key is saved with the account and then replaced by an empty key after the reset,
            // so the link works only once.
            Assert.Equal(new[] { "u-7/" + key, "u-7/" }, _accounts.SentTo("SaveUserTemporaryKey").Select(c => c.Args[0] + "/" + c.Args[1]));
        }

        [Theory]
        [InlineData(true, "No MyEMMA profile is available for this email address.")]
        [InlineData(false, "Unable to locate the user account. Please try to use the 'Forgot Password' link again or sign up for a new account.")]
        public void PinReset_RefusesAnUnknownAddressOrKey(bool sendLink, string error)
        {
            // An empty account id for the address and a null id for the key both count as unknown.
            _accounts.Answer("EmailInUse", "").Answer("GetUserAccountIdByTemporaryKey", null);
            var processor = new UserAccountProcessor();

            Assert.False(sendLink ? processor.SendPinResetEmail("ann@example.org", _ui, "") : processor.ResetPin("k-1", "Newpass1!", _ui, ""));

            Assert.Equal(error, _ui.Error);
            Assert.Empty(_accounts.SentTo("UpdatePin"));
            // A refused request sends no mail.
            Assert.Equal(0, Mail.Count);
        }

        [Fact]
        public void Lookups_ReadStatesRolesAndDeactivationReasons()
        {
            var db = Fresh();
            db.Answer("pkg_load_data.sp_get_state", Database.Table("state, formal_name", R("NY", "New York"), R("VA", "Virginia")));
            db.Answer("pkg_avt_read.sp_get_avt_feedback_role", Database.Table("feedback_role_code, feedback_role, tooltip_text", R("INV", "Investor", "Buys bonds")));
            db.Answer("pkg_myemma.sp_get_deactivate_reasons", Database.Table("deactivate_reason_desc", R("Too many e-mails"), R("Other")));
            var processor = new UserAccountProcessor();

            // GetStates returns the state codes only, in row order.
            Assert.Equal(new[] { "NY", "VA" }, processor.GetStates());
            Assert.Equal("INV/Investor/Buys bonds", string.Join(",", processor.GetRoles().ConvertAll(r => r.RoleId + "/" + r.RoleDescription + "/" + r.RoleSummary)));
            Assert.Equal(new[] { "Too many e-mails", "Other" }, processor.GetDeactivateReasons());
        }

        [Fact]
        public void AServiceFailure_ShowsTheSystemErrorWithTheSupportLine()
        {
            SignedIn();
            // The account service throws a FaultException on GetUser.
            _accounts.Answer("GetUser", new FaultException("down"));

            Assert.False(new UserAccountProcessor().SaveProfile("VA", "Investor", _ui, ""));

            Assert.Equal("A system error occurred and your request was not completed. Please call the TORROTO support line at 202-555-0100 if this error persists.", _ui.Error);
            // The failed save leaves the session account unchanged.
            Assert.Equal("ann@old.org", new CurrentMyEmmaAccount().EmmaAccount.Email);
        }
    }
}
