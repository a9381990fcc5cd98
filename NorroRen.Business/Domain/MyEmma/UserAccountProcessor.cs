/*
 * Manages MyEMMA user accounts: registration of new and legacy users, sign-in checks, password,
 * email and profile changes, account confirmation, attestation, deactivation, password reset and
 * alert-limit lookups. Each operation calls the account web service, often the data web service as
 * well, and then refreshes the shared current-account holder, the cookies or the outgoing emails.
 * Every method that takes an INotifyUi reports its outcome through that callback, passing uiParam
 * through, and wraps its work in a catch-all that logs the exception and shows a generic system
 * error before returning false, null or an empty list. Cookie lifetimes come from the role
 * attestation date plus a configured window in days. MsgReceiver is a minimal INotifyUi that keeps
 * only the latest status and error text.
 */
using Emma.Config;
using NorroRen.Business.DataAccess;
using NorroRen.Business.DataAccess.DAO;
using NorroRen.Business.DataAccess.WS;
using NorroRen.Business.Domain.Email;
using NorroRen.BusinessModel.Model;
using NorroRen.BusinessModel.Model.Alerts;
using GatewayContracts.EmmaAccountWS.Model;
using log4net;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.Security;

namespace NorroRen.Business.Domain.MyEmma
{
	public class UserAccountProcessor : IUserAccountProcessor
	{
		/// <summary>
		/// One message for every failed sign-in, whether the email or the password was wrong.
		/// </summary>
		private const string SignInFailedMessage = "Sign In failed, either the Email or Password is not correct.";

		private readonly IEmmaAccountWS _emmaAccountWs;
		private readonly ICurrentMyEmmaAccount _currentMyEmmaAccount;
		private readonly IMyEmmaEmailProcessor _myEmmaEmailProcessor;
		private readonly IUserAccountCookieManager _userAccountCookieManager;
		private readonly IEmmaTdsWS _emmaTdsWs;
		private readonly IMyEmmaDataWS _myEmmaDataWs;
		private readonly IUserFeedBackDAO _feedbackDao;

		/// <summary>
		/// Stays null until the ConfigurationAttestationValue setter assigns it, and reads then
		/// fall back to the global configuration.
		/// </summary>
		private IConfiguration _configAttestation;


		//The below are used for testing, the base code should not change the value.
		private static string _formsAuthCookieName = null;

		/// <summary>
		/// Returns the injected configuration if one was set, otherwise Configuration.Instance, so
		/// the attestation window can be read from a substitute configuration.
		/// </summary>
		public Emma.Config.IConfiguration ConfigurationAttestationValue
		{
			get { return _configAttestation ?? Configuration.Instance; }
			set { _configAttestation = value; }
		}

		/// <summary>
		/// Attestation Cookie expiration value
		/// </summary>
		private int AttestationExpirationWindowDays
		{
			// Any exception while reading or parsing the setting, such as a missing key or a
			// non-numeric value, yields 365 days instead of failing the caller.
			get
			{
				try
				{
					return int.Parse(ConfigurationAttestationValue.Properties["ROLE_ATTESTATION_EXPIRE_WINDOW_IN_DAYS", true]);
				}
				catch (Exception)
				{
					//If missing set to 365 which is the default cookie life
					return 365;
				}
			}
		}

		/// <summary>
		/// The dependencies are passed in, and the parameterless constructor below wires the
		/// concrete service and DAO classes.
		/// </summary>
		public UserAccountProcessor(
			IEmmaAccountWS emmaAccountWs, 
			ICurrentMyEmmaAccount currentMyEmmaAccount, 
			IMyEmmaEmailProcessor myEmmaEmailProcessor, 
			IUserAccountCookieManager userAccountCookieManager,
			IEmmaTdsWS emmaTdsWs,
			IMyEmmaDataWS myEmmaDataWs,
			IUserFeedBackDAO feedbackDao)
		{
			_emmaAccountWs = emmaAccountWs;
			_currentMyEmmaAccount = currentMyEmmaAccount;
			_myEmmaEmailProcessor = myEmmaEmailProcessor;
			_userAccountCookieManager = userAccountCookieManager;
			_emmaTdsWs = emmaTdsWs;
			_myEmmaDataWs = myEmmaDataWs;
			_feedbackDao = feedbackDao;
		}

		[ExcludeFromCodeCoverage]
		public UserAccountProcessor()
			: this(new EmmaAccountWS(), new CurrentMyEmmaAccount(), new MyEmmaEmailProcessor(), new UserAccountCookieManager(), new EmmaTdsWS(), new MyEmmaDataWS(), new UserFeedBackDAO())
		{ }


		public bool SignUpUser(EmmaAccount user, bool rememberMe, INotifyUi ui, string uiParam) 
		{
			try
			{
				// Password rules are checked before any service call, so a weak password never
				// reaches registration or the email lookup.
				if (!ValidatePin(user.Pin, ui, uiParam))
				{
					return false;
				}

				// EmailInUse returns the id of an account that already owns the email, or null if
				// none does.
				var existingEmmaAccountUserId = _emmaAccountWs.EmailInUse(user.Email);
				if (existingEmmaAccountUserId != null)
				{
					var existingAccount = _emmaAccountWs.GetUser(existingEmmaAccountUserId);
					// For a legacy account, the existing id and the legacy flag are copied onto
					// the caller's object so the caller can go on to SignUpLegacyUser with it.
					if (existingAccount.IsLegacyUser)
					{
						user.AccountId = existingEmmaAccountUserId;
						// Set as legacy user return false to return same view to user
						user.IsLegacyUser = true;
						return false;
					}

					ui.SetErrorMessage("Email is already in use for a different account.", uiParam);
					return false;
				}

				// A fresh GUID becomes the account id. Registration and the domain details update
				// both use it before it is placed in the cookies.
				user.AccountId = Guid.NewGuid().ToString();
				_emmaAccountWs.RegisterUser(user);
				_myEmmaDataWs.UpdateUserDomainDetails(user.AccountId, user.Email, user.AccountRole);

				// This runs only after RegisterUser, which still needs the pin on the object.
				user.Pin = null;  //set pin to null after here so we don't keep a memory reference to it after we're done with it.
				_currentMyEmmaAccount.EmmaAccount = user;
				// Cookie expiry follows the attestation date through GetCookieExpiration. Without
				// a date it is one year from today.
				DateTime cookieExpDate = GetCookieExpiration(user.RoleAttestationDate);
				_userAccountCookieManager.SetupCookies(user.AccountId, rememberMe, cookieExpDate);
				_myEmmaEmailProcessor.SendConfirmationEmail(user);
				return true;
			}
			catch (Exception ex)
			{
				LogManager.GetLogger("Exception").Error("UserAccountProcessor.SignUpUser", ex);
				ui.SetErrorMessage(GlobalMessages.SystemErrorMessage, uiParam);
				return false;
			}
		}

		/// <summary>
		/// Wraps ValidatePassword and sends its failure text to the UI, so callers only check the
		/// returned bool.
		/// </summary>
		private static bool ValidatePin(string password, INotifyUi ui, string uiParam)
		{
			string message;
			var validPin = ValidatePassword(password, out message);

			if (!validPin)
			{
				ui.SetErrorMessage(message, uiParam);
				return false;
			}

			return true;
		}

		/// <summary>
		/// A password passes if it has at most 15 characters and at least 8 characters, all
		/// printable ASCII from '!' to '~' (no spaces), and contains at least three of four
		/// classes: digit, uppercase, lowercase, other symbol.
		/// </summary>
		private static bool ValidatePassword(string password, out string message)
		{
			message = null;
			if (password.Length > 15)
			{
				message = "The length of the password cannot exceed 15 characters.";
				return false;
			}

			// The four alternatives are the three-class combinations digit+upper+lower,
			// digit+symbol+lower, symbol+upper+lower and digit+upper+symbol. Example: "Abcdefg1"
			// passes (upper, lower, digit), "abcdefg1" fails (two classes) and "Abc 1234" fails
			// because the space is outside '!'..'~'.
			var validator = new Regex(@"(?=^[!-~]{8,}$)(?=^.*[^\s].*$)((?=.*\d)(?=.*[A-Z])(?=.*[a-z])|(?=.*\d)(?=.*[^A-Za-z0-9])(?=.*[a-z])|(?=.*[^A-Za-z0-9])(?=.*[A-Z])(?=.*[a-z])|(?=.*\d)(?=.*[A-Z])(?=.*[^A-Za-z0-9])).*$");

			var isValid = validator.IsMatch(password);
			if (!isValid)
			{
				message = "The password entered does not meet the complexity requirements.";
			}

			return isValid;
		}

		public bool SignUpLegacyUser(EmmaAccount user, bool rememberMe, INotifyUi ui, string uiParam)
		{
			try
			{
				if (!ValidatePin(user.Pin, ui, uiParam))
				{
					return false;
				}

				// Clearing the legacy flag before UpdateUser turns the legacy record into a normal
				// account. The pin is then saved with the caller's UpdateUser and UpdateDate, not
				// the "EMMA" stamp used elsewhere.
				user.IsLegacyUser = false;
				_emmaAccountWs.UpdateUser(user);
				_emmaAccountWs.UpdatePin(user.AccountId, user.Pin, user.UpdateUser, user.UpdateDate);

				user.Pin = null;  //set pin to null after here so we don't keep a memory reference to it after we're done with it.
				_currentMyEmmaAccount.EmmaAccount = user;
				DateTime cookieExpDate = GetCookieExpiration(user.RoleAttestationDate);
				_userAccountCookieManager.SetupCookies(user.AccountId, rememberMe, cookieExpDate);
				_myEmmaEmailProcessor.SendLegacyWelcome(user);
				return true;
			}
			catch (Exception ex)
			{
				LogManager.GetLogger("Exception").Error("UserAccountProcessor.SignUpLeagacyUser", ex);
				ui.SetErrorMessage(GlobalMessages.SystemErrorMessage, uiParam);
				return false;
			}
		}

		/// <summary>
		/// Stores the already verified account as the current one and issues cookies. It has no
		/// try/catch, so exceptions from the holder or the cookie manager reach the caller.
		/// </summary>
		public void SignInUser(EmmaAccount emmaAccount, bool rememberMe)
		{
			var logger = LogManager.GetLogger("Exception");

			if (emmaAccount == null)
			{
				logger.DebugFormat("UserAccountProcessor.SignInUser - emmaAccount parameter is null");
			}
			else
			{
				// The debug line writes the account's name, email and role into the log.
				logger.DebugFormat("UserAccountProcessor.SignInUser - emmaAccount parameter is Not null - emmaAccount details : {0}", " Account ID:" + emmaAccount.AccountId + ", " + emmaAccount.FirstName + ", " + emmaAccount.LastName + ", Account Role:" + emmaAccount.AccountRole + ", isMigrated:" + emmaAccount.IsMigrated + ",  Email:" + emmaAccount.Email + ",  isLegacyUser:" + emmaAccount.IsLegacyUser + ",  IsConfirmed:" + emmaAccount.IsConfirmed + ",  RoleAttestationDate:" + emmaAccount.RoleAttestationDate.GetValueOrDefault());
			}

			logger.DebugFormat("UserAccountProcessor.SignInUser -  assign  emmaAccount to _currentMyEmmaAccount.EmmaAccount  ");
			_currentMyEmmaAccount.EmmaAccount = emmaAccount;
			// The expiry is computed before the cookies are set, from the account's attestation
			// date.
			DateTime cookieExpDate = GetCookieExpiration(emmaAccount.RoleAttestationDate);

			if (_currentMyEmmaAccount != null && _currentMyEmmaAccount.EmmaAccount != null)
			{
				logger.DebugFormat("UserAccountProcessor.SignInUser  _currentMyEmmaAccount.EmmaAccount properties have been set: {0} ", " Account ID: " + _currentMyEmmaAccount.EmmaAccount.AccountId + ", " + _currentMyEmmaAccount.EmmaAccount.FirstName + ", " + _currentMyEmmaAccount.EmmaAccount.LastName + ", Account Role:" + _currentMyEmmaAccount.EmmaAccount.AccountRole + ", isMigrated:" + _currentMyEmmaAccount.EmmaAccount.IsMigrated + ",  Email:" + _currentMyEmmaAccount.EmmaAccount.Email + ",  isLegacyUser:" + _currentMyEmmaAccount.EmmaAccount.IsLegacyUser + ",  IsConfirmed:" + _currentMyEmmaAccount.EmmaAccount.IsConfirmed + ",  RoleAttestationDate:" + _currentMyEmmaAccount.EmmaAccount.RoleAttestationDate.GetValueOrDefault());
			}
			else
			{
				logger.DebugFormat("UserAccountProcessor.SignInUser -  _currentMyEmmaAccount or _currentMyEmmaAccount.EmmaAccount iS NULL after assigning  emmaAccount to _currentMyEmmaAccount.EmmaAccount  ");
			}
      
			logger.DebugFormat("UserAccountProcessor.SignInUser -  calling _userAccountCookieManager.SetupCookies using emmaAccount.AccountId: {0}",emmaAccount != null && emmaAccount.AccountId != null ? emmaAccount.AccountId : "emmaAccount.AccountId is null");
			_userAccountCookieManager.SetupCookies(emmaAccount.AccountId, rememberMe, cookieExpDate);
		}

		/// <summary>
		/// Both inputs are trimmed before verification. VerifyPin is called with a null account id,
		/// so the lookup goes by email.
		/// </summary>
		public EmmaAccount VerifyUser(string email, string pin, INotifyUi ui, string uiParam)
		{
			try
			{
				var emmaAccountUserId = _emmaAccountWs.VerifyPin(null, email.Trim(), pin.Trim());
				// A null or empty id means the credentials did not match, and the generic sign-in
				// message is shown.
				if (string.IsNullOrEmpty(emmaAccountUserId))
				{
					ui.SetErrorMessage(SignInFailedMessage, uiParam);
					return null;
				}

				// The account returned to the caller is not signed in here. Callers pass it to
				// SignInUser to do that.
				var user = _emmaAccountWs.GetUser(emmaAccountUserId);

				return user;
			}
			catch (Exception ex)
			{
				LogManager.GetLogger("Exception").Error("UserAccountProcessor.VerifyUser", ex);
				ui.SetErrorMessage(GlobalMessages.SystemErrorMessage, uiParam);
				return null;
			}
		}

		/// <summary>
		/// For reset password, this sets up the EmmaAccount. The user will not be signed in until it is changed.
		/// </summary>
		///
		/// <param name="userAccountId"></param>
		public EmmaAccount SetUserAccount(string userAccountId)
		{
			// Only fetches the account from the service and does not touch the current-account
			// holder or the cookies.
			return _emmaAccountWs.GetUser(userAccountId);
		}
		/// <summary>
		/// For reset password, this sets up the EmmaAccount. The user will not be signed in until it is changed.
		/// </summary>
		///
		/// <param name="userAccountId"></param>
		public EmmaAccount GetUserAccount(string userAccountId)
		{
			return _emmaAccountWs.GetUser(userAccountId);
		}

		/// <summary>
		/// The override is held in a static field, so setting it on one instance changes the name
		/// every instance returns. Null falls back to the forms authentication cookie name.
		/// </summary>
		public string FormsAuthCookieName
		{
			get { return _formsAuthCookieName ?? FormsAuthentication.FormsCookieName; }
			set { _formsAuthCookieName = value; }
		}

		/// <summary>
		/// Clears the current account and rewrites the cookies with no account id, rememberMe off
		/// and an expiry one year before today.
		/// </summary>
		private void SignOutUser()
		{
			var logger = LogManager.GetLogger("Exception");

			logger.DebugFormat("UserAccountProcessor.SignOutUser set  _currentMyEmmaAccount.EmmaAccount to null ");

			if (_currentMyEmmaAccount != null && _currentMyEmmaAccount.EmmaAccount != null)
			{
				logger.DebugFormat(
					"UserAccountProcessor.SignOutUser  _currentMyEmmaAccount.EmmaAccount: {0} ",
					" Account ID: " + _currentMyEmmaAccount.EmmaAccount.AccountId + ", " +
					_currentMyEmmaAccount.EmmaAccount.FirstName + ", " + _currentMyEmmaAccount.EmmaAccount.LastName +
					", Account Role:" + _currentMyEmmaAccount.EmmaAccount.AccountRole + ", isMigrated:" +
					_currentMyEmmaAccount.EmmaAccount.IsMigrated + ",  Email:" +
					_currentMyEmmaAccount.EmmaAccount.Email + ",  isLegacyUser:" +
					_currentMyEmmaAccount.EmmaAccount.IsLegacyUser + ",  IsConfirmed:" +
					_currentMyEmmaAccount.EmmaAccount.IsConfirmed + ",  RoleAttestationDate:" +
					_currentMyEmmaAccount.EmmaAccount.RoleAttestationDate.GetValueOrDefault());
			}

			// Runs after the debug log so the log still shows the account that is being signed
			// out.
			_currentMyEmmaAccount.EmmaAccount = null;

			logger.DebugFormat(
				"UserAccountProcessor.SignOutUser   _currentMyEmmaAccount.EmmaAccount is set to null ");


			_userAccountCookieManager.SetupCookies(null, false, DateTime.Today.AddYears(-1));


		}

		/// <summary>
		/// Works on the currently signed-in account through EmmaAccountUserId, not on an id passed
		/// in.
		/// </summary>
		public bool SavePin(string oldPin, string newPin, INotifyUi ui, string uiParam)
		{
			try
			{
				// The new password is checked against the complexity rules untrimmed, while the
				// stored value and the comparisons below use trimmed text.
				if (!ValidatePin(newPin, ui, uiParam))
				{
					return false;
				}

				// Verification here goes by account id with a null email. Only a null result
				// counts as a mismatch in this method.
				var verified = _emmaAccountWs.VerifyPin(_currentMyEmmaAccount.EmmaAccountUserId, null, oldPin.Trim());
				if (verified == null)
				{
					ui.SetErrorMessage("Old Password does not match existing Password for account.", uiParam);
					return false;
				}
				// Compared after trimming, so "Abcdefg1 " and "Abcdefg1" count as the same
				// password.
				if (newPin.Trim() == oldPin.Trim())
				{
					ui.SetErrorMessage("New Password cannot match Old Password.", uiParam);
					return false;
				}

				_emmaAccountWs.UpdatePin(_currentMyEmmaAccount.EmmaAccountUserId, newPin.Trim(), "EMMA", DateTime.Now);

				ui.SetStatusMessage("Password successfully updated.", uiParam);
				return true;
			}
			catch (Exception ex)
			{
				LogManager.GetLogger("Exception").Error("UserAccountProcessor.SavePin", ex);
				ui.SetErrorMessage(GlobalMessages.SystemErrorMessage, uiParam);
				return false;
			}
		}

		public bool SaveEmail(string email, INotifyUi ui)
		{
			try
			{
				// Reads a fresh copy of the account from the service rather than the session copy,
				// then changes only the email and the audit fields.
				var emmaAccount = _emmaAccountWs.GetUser(_currentMyEmmaAccount.EmmaAccountUserId);

				// The previous address is kept so the change notice can name both addresses.
				var oldEmail = emmaAccount.Email;
				emmaAccount.Email = email.Trim();
				emmaAccount.UpdateUser = "EMMA";
				emmaAccount.UpdateDate = DateTime.Now;

				_emmaAccountWs.UpdateUser(emmaAccount);

				_myEmmaEmailProcessor.SendEmailAddressChanged(emmaAccount, oldEmail);

				// The session copy is replaced so later reads see the new email without another
				// service call.
				_currentMyEmmaAccount.EmmaAccount = emmaAccount;

				ui.SetStatusMessage("Email successfully updated.", "");

				// Domain details are synced last. The steps run in order, so a failure here leaves
				// the account update, the email and the status message already done before the
				// catch reports the system error.
				_myEmmaDataWs.UpdateUserDomainDetails(emmaAccount.AccountId, emmaAccount.Email, emmaAccount.AccountRole);

				return true;
			}
			catch (Exception ex)
			{
				LogManager.GetLogger("Exception").Error("UserAccountProcessor.SaveEmail", ex);
				ui.SetErrorMessage(GlobalMessages.SystemErrorMessage, "");
				return false;
			}
		}

		/// <summary>
		/// A null account from the service is reported as an expired session. Otherwise the
		/// lower-limit check is made by role and account id, with a null email.
		/// </summary>
		public bool GetLowerLimitInd(INotifyUi ui, string role)
		{
			try
			{
				var emmaAccount = _emmaAccountWs.GetUser(_currentMyEmmaAccount.EmmaAccountUserId);
				if (emmaAccount == null)
				{
					ui.SetErrorMessage("Your session has expired.", "");
					return false;
				}

				var moveToLowerLimitInd = _myEmmaDataWs.IsMoveToLowerLimit(null, role, emmaAccount.AccountId);
				return moveToLowerLimitInd;
			}
			catch (Exception ex)
			{
				LogManager.GetLogger("Exception").Error("UserAccountProcessor.GetLowerLimitInd", ex);
				ui.SetErrorMessage(GlobalMessages.SystemErrorMessage, "");
				return false;
			}
		}

		public bool ValidateEmailChange(string newEmail, string pin, INotifyUi ui,  out bool joinGroupedDomain, out bool moveToLowerLimitInd)
		{
			// Both out values are set to false first, so every return path, including the catch,
			// hands back defined flags.
			joinGroupedDomain = false;
			moveToLowerLimitInd = false;
			try
			{
				var emmaAccount = _emmaAccountWs.GetUser(_currentMyEmmaAccount.EmmaAccountUserId);
				if (emmaAccount == null)
				{
					ui.SetErrorMessage("Your session has expired.", "");
					return false;
				}
				// Compared case-insensitively. Changing only the letter case of the current
				// address is rejected.
				if (emmaAccount.Email.ToLower().Equals(newEmail.ToLower()))
				{
					ui.SetErrorMessage("New email address is the same as previous email address.", "");
					return false;
				}

				// The password must match the current account before any availability or limit
				// checks run.
				var verified = _emmaAccountWs.VerifyPin(_currentMyEmmaAccount.EmmaAccountUserId, null, pin.Trim());
				if (verified == null)
				{
					ui.SetErrorMessage("Password is not valid.", "");
					return false;
				}

				var existingEmmaAccountUserId = _emmaAccountWs.EmailInUse(newEmail.Trim());
				// An email already owned by this same account is not treated as a conflict.
				if (existingEmmaAccountUserId != null && existingEmmaAccountUserId != emmaAccount.AccountId)
				{
					ui.SetErrorMessage("Email is already in use for a different account.", "");
					return false;
				}

				// VerifyPin's result is the account id, and it is passed here to look up the
				// user's alert limit.
				var limit = _myEmmaDataWs.GetUserCusipAlertLimit(verified);
				// An exact match on this reason string ends validation with both flags still
				// false.
				if (limit.Reason == "INDVIDUAL") //  Grouped reasons ("PROGRAM","JOINED","GROUPED DOMAIN") will still require the user to define new groups.
				{
					return true;
				}

				//Check if the domain in the new email addr is different than the old
				if (!StringFormatter.GetEmailDomainFromAddress(emmaAccount.Email).Equals(StringFormatter.GetEmailDomainFromAddress(newEmail)))
				{
					//If the new Email domain is already grouped, mark the user as joining an existing group
					if (_myEmmaDataWs.IsDomainGrouped(newEmail))
					{
						
						// A domain that is already grouped sets only this flag. The lower-limit
						// check is skipped.
						joinGroupedDomain = true;
						return true;
					}

					//If the new email has a different domain and it is not already grouped, see if the user will need to move to a lower limit
					if (_myEmmaDataWs.IsMoveToLowerLimit(newEmail, null, emmaAccount.AccountId))
					{
						// Reached only when the domains differ and the new domain is not grouped.
						// Both flags false with true returned means no extra step is needed.
						moveToLowerLimitInd = true;
						return true;
					}
				}


				return true;
			}
			catch (Exception ex)
			{
				LogManager.GetLogger("Exception").Error("UserAccountProcessor.SaveEmail", ex);
				ui.SetErrorMessage(GlobalMessages.SystemErrorMessage, "");
				return false;
			}
		}

		/// <summary>
		/// Returns an empty list unless the user's limit record exists, its CusipLimit is 0 or
		/// more, and its reason is "GROUPED DOMAIN". In that case it returns one entry.
		/// </summary>
		public List<CusipAlertLimit> GetGroupCusipLimit(EmmaAccount emmaAccount, INotifyUi ui)
		{

			List<CusipAlertLimit> groupCusipLimits = new List<CusipAlertLimit>();
			try
			{
				var userCusipAlert = _myEmmaDataWs.GetUserCusipAlertLimit(emmaAccount.AccountId);

				if (userCusipAlert != null)
				{
					if (userCusipAlert.CusipLimit > -1)
					{
						int cusipLimit = userCusipAlert.CusipLimit;

						if (userCusipAlert.Reason == "GROUPED DOMAIN")
						{
							// CusipCount holds the remaining room, clamped at zero. Example: limit
							// 10 with 4 grouped CUSIPs gives 6, and limit 10 with 12 grouped gives
							// 0. CusipLimit keeps the raw limit.
							var cusipCount = userCusipAlert.CusipLimit - userCusipAlert.GroupedCusips.Count <= 0
								? 0
								: userCusipAlert.CusipLimit - userCusipAlert.GroupedCusips.Count;

							groupCusipLimits.Add(new CusipAlertLimit() { CusipCount = cusipCount, CusipLimit = cusipLimit });

						}

					}

				}

				return groupCusipLimits;
			}
			catch (Exception ex)
			{
				LogManager.GetLogger("Exception").Error("UserAccountProcessor.GetGroupCusipLimit", ex);
				ui.SetErrorMessage(GlobalMessages.SystemErrorMessage, "");
				// The only Add comes after all the service reads, so an exception leaves the list
				// empty.
				return groupCusipLimits;
			}
		}


		/// <summary>
		/// Overwrites state and role on a fresh service copy of the current account, then puts that
		/// copy in the session.
		/// </summary>
		public bool SaveProfile(string state, string role, INotifyUi ui, string uiParam)
		{
			try
			{
				var emmaAccount = _emmaAccountWs.GetUser(_currentMyEmmaAccount.EmmaAccountUserId);

				emmaAccount.State = state;
				emmaAccount.AccountRole = role;
				emmaAccount.UpdateUser = "EMMA";
				emmaAccount.UpdateDate = DateTime.Now;

				_emmaAccountWs.UpdateUser(emmaAccount);

				_currentMyEmmaAccount.EmmaAccount = emmaAccount;

				ui.SetStatusMessage("Profile successfully updated.", uiParam);
				return true;
			}
			catch (Exception ex)
			{
				LogManager.GetLogger("Exception").Error("UserAccountProcessor.SaveProfile", ex);
				ui.SetErrorMessage(GlobalMessages.SystemErrorMessage, uiParam);
				return false;
			}
		}


		/// <summary>
		/// Works for any account id, not just the signed-in one, for example from a confirmation
		/// link.
		/// </summary>
		public bool ConfirmAccount(string userAccountId, INotifyUi ui, string uiParam)
		{
			try
			{
				var emmaAccount = _emmaAccountWs.GetUser(userAccountId);
				if (emmaAccount == null)
				{
					LogManager.GetLogger("Exception").ErrorFormat("UserAccountProcessor.ConfirmAccount: no account found");
					ui.SetErrorMessage(GlobalMessages.SystemErrorMessage, uiParam);
					return false;
				}
				if (emmaAccount.IsConfirmed)
				{
					ui.SetErrorMessage("You are already confirmed in MyEMMA.", uiParam);
					return false;
				}

				// The flag on the local copy is set by hand below because the copy was read before
				// this call.
				_emmaAccountWs.ConfirmAccount(userAccountId, "EMMA", DateTime.Now);


				ui.SetStatusMessage(string.Format("Your email address ({0}) for MyEMMA has been confirmed.", emmaAccount.Email), uiParam);
				// The session copy is replaced only when the confirmed account is the one
				// currently signed in.
				if (_currentMyEmmaAccount.EmmaAccountUserId == userAccountId)
				{
					emmaAccount.IsConfirmed = true;
					_currentMyEmmaAccount.EmmaAccount = emmaAccount;
				}
				return true;
			}
			catch (Exception ex)
			{
				LogManager.GetLogger("Exception").Error("UserAccountProcessor.ConfirmAccount", ex);
				ui.SetErrorMessage(GlobalMessages.SystemErrorMessage, uiParam);
				return false;
			}
		}

		/// <summary>
		/// Saves the caller's attestation data and then pushes the account's email and role to the
		/// domain details on the data service.
		/// </summary>
		public bool SaveAttestation(EmmaAccount emmaAccount, INotifyUi ui, string uiParam)
		{
			try
			{
				_emmaAccountWs.SaveAttestation(emmaAccount);
				_myEmmaDataWs.UpdateUserDomainDetails(emmaAccount.AccountId, emmaAccount.Email, emmaAccount.AccountRole);
				return true;
			}
			catch (Exception ex)
			{
				LogManager.GetLogger("Exception").Error("UserAccountProcessor.ConfirmAccount", ex);
				ui.SetErrorMessage(GlobalMessages.SystemErrorMessage, uiParam);
				return false;
			}
		}

		/// <summary>
		/// uiParam is used both as the UI parameter and as a mode switch. "disable" marks a
		/// deactivation from the update panel, and any other value is recorded as a legacy-user
		/// signup.
		/// </summary>
		public bool DeactivateAccount(string userAccountId, string reason, INotifyUi ui, string uiParam)
		{
			try
			{
				var emmaAccount = _emmaAccountWs.GetUser(userAccountId);
				if (emmaAccount == null)
				{
					LogManager.GetLogger("Error").ErrorFormat("Error in UserAccountProcessor.DeactivateAccount. Unable to locate legacy user account: {0}", userAccountId);
					ui.SetErrorMessage(GlobalMessages.SystemErrorMessage, uiParam);
					return false;
				}
				//Save the reason for legacy users
				var feedback = new UserFeedBack
				{
					EmailAddress = emmaAccount.Email,
					FeedBackDate = DateTime.Now,
					MayContactFlag = false,
					Role = null,
					SitePage = uiParam == "disable" ? "MYEMMA UPDATE PANEL" : "LEGACY USER SIGNUP",
					Subject = "Other",
					
				};
				// The feedback record is built from the stored account before deletion, because
				// the email is no longer available afterwards.
				if (uiParam == "disable")
				{
					feedback.Message = "User unsubscribed, reason given: " + reason;
				}
				else
				{
					feedback.Message = "Legacy user unsubscribed, reason given: " + reason;
				}
				_emmaTdsWs.SaveUserFeedBack(feedback);

				// The account is deleted first and the data-service profile second. Both run
				// before the user is signed out.
				_emmaAccountWs.DeleteUser(userAccountId);
				_myEmmaDataWs.DeleteUserProfile(emmaAccount.AccountId);

				ui.SetStatusMessage("User account deactivated.", uiParam);

				// Signing out clears the session copy and rewrites the cookies, so the deleted
				// account does not stay signed in.
				SignOutUser();

				return true;
			}
			catch (Exception ex)
			{
				LogManager.GetLogger("Exception").Error("UserAccountProcessor.DeactivateAccount", ex);
				ui.SetErrorMessage(GlobalMessages.SystemErrorMessage, uiParam);
				return false;
			}
		}


		public bool SendPinResetEmail(string email, INotifyUi ui, string uiParam)
		{
			try
			{
				// The email is trimmed once here and that value is used for the lookup and for the
				// outgoing mail.
				email = email.Trim();
				var userAccountId = _emmaAccountWs.EmailInUse(email);
				if (string.IsNullOrEmpty(userAccountId))
				{
					ui.SetErrorMessage("No MyEMMA profile is available for this email address.", uiParam);
					return false;
				}

				// A new GUID is the temporary key. It is saved against the account and sent by
				// email, and ResetPin later looks the account up by it.
				var temporaryKey = Guid.NewGuid().ToString();

				_emmaAccountWs.SaveUserTemporaryKey(userAccountId, temporaryKey, "EMMA", DateTime.Now);

				_myEmmaEmailProcessor.SendForgotPINLink(temporaryKey, email);
				return true;
			}
			catch (Exception ex)
			{
				LogManager.GetLogger("Exception").Error("UserAccountProcessor.SendPinResetEmail", ex);
				ui.SetErrorMessage(GlobalMessages.SystemErrorMessage, uiParam);
				return false;
			}
		}

		public bool ResetPin(string temporaryKey, string pin, INotifyUi ui, string uiParam)
		{
			try
			{
				if (!ValidatePin(pin, ui, uiParam))
				{
					return false;
				}

				// The key from the email link is the only way the account is identified, since no
				// user is signed in during a reset.
				var userAccountId = _emmaAccountWs.GetUserAccountIdByTemporaryKey(temporaryKey);
				if (string.IsNullOrEmpty(userAccountId))
				{

					ui.SetErrorMessage("Unable to locate the user account. Please try to use the 'Forgot Password' link again or sign up for a new account.", uiParam);
					return false;
				}

				_emmaAccountWs.UpdatePin(userAccountId, pin.Trim(), "EMMA", DateTime.Now);
				// After the new password is saved, the stored key is replaced with null.
				_emmaAccountWs.SaveUserTemporaryKey(userAccountId, null, "EMMA", DateTime.Now);

				return true;
			}
			catch (Exception ex)
			{
				LogManager.GetLogger("Exception").Error("UserAccountProcessor.ResetPin", ex);
				ui.SetErrorMessage(GlobalMessages.SystemErrorMessage, uiParam);
				return false;
			}
		}

		/// <summary>
		/// States come from a static DAO call. Roles use the injected feedback DAO, and
		/// deactivation reasons use a new EmmaAccountDao on each call.
		/// </summary>
		public List<string> GetStates()
		{
			return StateDAO.GetStateList();
		}

		public List<UserFeedbackRole> GetRoles()
		{
			return _feedbackDao.GetUserFeedBackRoles();
		}

		public List<string> GetDeactivateReasons()
		{
			return new EmmaAccountDao().GetDeactivateReasons();
		}

		/// <summary>
		/// Gets cookie's expire date
		/// </summary>
		public DateTime GetCookieExpiration(DateTime? roleAttestationDate)
		{
			// Example: with a 90-day window, the cookie expires 90 days after the attestation
			// date. With no attestation date, it expires one year from today.
			if (roleAttestationDate.HasValue)
			{
				var days = AttestationExpirationWindowDays;
				return roleAttestationDate.Value.AddDays(days);
			}
			else
				return DateTime.Today.AddYears(1);
		}

		/// <summary>
		/// Alerts are removed group by group through the data service, not one alert at a time.
		/// </summary>
		public bool DeleteCusipAlerts(string userAccountId, INotifyUi ui)
		{
			try
			{
				var alerts = _myEmmaDataWs.GetCusipAlerts(userAccountId);
				// Distinct group ids mean each group is deleted once. Example: alerts in groups 3,
				// 3 and 7 lead to two delete calls, for 3 and 7.
				var ids = alerts.Select(m => m.GroupId).Distinct().ToList();
				foreach (var id in ids)
				{
					_myEmmaDataWs.DeleteCusipAlertGroup(userAccountId, id, DateTime.Now, "EMMA");
				}

				return true;
			}
			catch (Exception ex)
			{
				LogManager.GetLogger("Exception").Error("UserAccountProcessor.DeleteCusipAlerts", ex);
				ui.SetErrorMessage(GlobalMessages.SystemErrorMessage, "");
				return false;
			}
		}

      /// <summary>
      /// Callback the processor uses to hand error and status text back to the page. The param
      /// value is passed through unchanged from each method's uiParam.
      /// </summary>
      public interface INotifyUi
		{
			void SetErrorMessage(string msg, string param);
			void SetStatusMessage(string msg, string param);
		}
	}

	/// <summary>
	/// Keeps only the most recent status text and the most recent error text, and ignores param.
	/// </summary>
	public class MsgReceiver : UserAccountProcessor.INotifyUi
	{
		public string Message { get; private set; }
		public string Error { get; private set; }


		public void SetErrorMessage(string msg, string param)
		{
			Error = msg;
		}

		public void SetStatusMessage(string msg, string param)
		{
			Message = msg;
		}
	}
}
