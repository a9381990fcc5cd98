using GatewayContracts.EmmaAccountWS.Model;
using System.Collections.Generic;
using System.Web;
using NorroRen.BusinessModel.Model;
using NorroRen.BusinessModel.Model.Alerts;

namespace NorroRen.Business.Domain.MyEmma
{
    /// <summary>
    /// MyEmma account operations. Most calls return false on failure and report details through the
    /// INotifyUi callback, using uiParam.
    /// </summary>
    public interface IUserAccountProcessor
    {
        /// <summary>
        /// Add an user account to gateway
        /// </summary>
        /// <param name="user"></param>
        /// <param name="rememberMe"></param>
        /// <param name="ui"></param>
        /// <param name="uiParam"></param>
        /// <returns></returns>
        bool SignUpUser(EmmaAccount user, bool rememberMe, UserAccountProcessor.INotifyUi ui, string uiParam);
        /// <summary>
        /// Add legacy user account to gateway
        /// </summary>
        /// <param name="user"></param>
        /// <param name="rememberMe"></param>
        /// <param name="ui"></param>
        /// <param name="uiParam"></param>
        /// <returns></returns>
        bool SignUpLegacyUser(EmmaAccount user, bool rememberMe, UserAccountProcessor.INotifyUi ui, string uiParam);
        /// <summary>
        /// Sign in user
        /// </summary>
        /// <param name="emmaAccount"></param>
        /// <param name="rememberMe"></param>
        void SignInUser(EmmaAccount emmaAccount, bool rememberMe);
        /// <summary>
        /// Save pin for emma account
        /// </summary>
        /// <param name="oldPin"></param>
        /// <param name="newPin"></param>
        /// <param name="ui"></param>
        /// <param name="uiParam"></param>
        /// <returns></returns>
        bool SavePin(string oldPin, string newPin, UserAccountProcessor.INotifyUi ui, string uiParam);
        /// <summary>
        /// Save email
        /// </summary>
        /// <param name="email"></param>
        /// <param name="ui"></param>
        /// <returns></returns>
        bool SaveEmail(string email, UserAccountProcessor.INotifyUi ui);
        /// <summary>
        /// Save user profile
        /// </summary>
        /// <param name="state"></param>
        /// <param name="role"></param>
        /// <param name="ui"></param>
        /// <param name="uiParam"></param>
        /// <returns></returns>
        bool SaveProfile(string state, string role, UserAccountProcessor.INotifyUi ui, string uiParam);
        /// <summary>
        /// Confirm user account
        /// </summary>
        /// <param name="userAccountId"></param>
        /// <param name="ui"></param>
        /// <param name="uiParam"></param>
        /// <returns></returns>
        bool ConfirmAccount(string userAccountId, UserAccountProcessor.INotifyUi ui, string uiParam);
        /// <summary>
        /// Deactivate a user account
        /// </summary>
        /// <param name="userAccountId"></param>
        /// <param name="reason"></param>
        /// <param name="ui"></param>
        /// <param name="uiParam"></param>
        /// <returns></returns>
        bool DeactivateAccount(string userAccountId, string reason, UserAccountProcessor.INotifyUi ui, string uiParam);
        /// <summary>
        /// Send a pin reset email for a given user email address
        /// </summary>
        /// <param name="email"></param>
        /// <param name="ui"></param>
        /// <param name="uiParam"></param>
        /// <returns></returns>
        bool SendPinResetEmail(string email, UserAccountProcessor.INotifyUi ui, string uiParam);
        /// <summary>
        /// Reset pin for a given user account
        /// </summary>
        /// <param name="temporaryKey"></param>
        /// <param name="pin"></param>
        /// <param name="ui"></param>
        /// <param name="uiParam"></param>
        /// <returns></returns>
        bool ResetPin(string temporaryKey, string pin, UserAccountProcessor.INotifyUi ui, string uiParam);
        /// <summary>
        /// Returns a list of US States
        /// </summary>
        /// <returns></returns>
        List<string> GetStates();
        /// <summary>
        /// Returns a list of user feedback roles
        /// </summary>
        /// <returns></returns>
        List<UserFeedbackRole> GetRoles();
        /// <summary>
        /// Returns a list of account deactivation reasons
        /// </summary>
        /// <returns></returns>
        List<string> GetDeactivateReasons();
        /// <summary>
        /// Verify a user based on user email and pin
        /// </summary>
        /// <param name="email"></param>
        /// <param name="pin"></param>
        /// <param name="ui"></param>
        /// <param name="uiParam"></param>
        /// <returns></returns>
        EmmaAccount VerifyUser(string email, string pin, UserAccountProcessor.INotifyUi ui, string uiParam);
        /// <summary>
        /// Saves the final attestation submissions data
        /// </summary>
        /// <param name="emmaAccount"></param>
        /// <param name="ui"></param>
        /// <param name="uiParam"></param>
        /// <returns></returns>
        bool SaveAttestation(EmmaAccount emmaAccount, UserAccountProcessor.INotifyUi ui, string uiParam);
        /// <summary>
        /// Sends confirmation email when user changes their email address
        /// </summary>
        /// <param name="email"></param>
        /// <param name="pin"></param>
        /// <param name="ui"></param>
        /// <param name="joinGroupedDomain"></param>
        /// <param name="moveToLowerLimitInd"></param>
        /// <returns></returns>
        bool ValidateEmailChange(string email, string pin, UserAccountProcessor.INotifyUi ui, out bool joinGroupedDomain, out bool moveToLowerLimitInd);
        /// <summary>
        /// Deletes all user cusip alerts
        /// </summary>
        /// <param name="userAccountId"></param>
        /// <param name="ui"></param>
        /// <returns></returns>
        bool DeleteCusipAlerts(string userAccountId, UserAccountProcessor.INotifyUi ui);

        /// <summary>
        /// Get's the Group Lower Limit Indicator
        /// </summary>
        /// <param name="ui"></param>
        /// <param name="role"></param>
        /// <returns></returns>
        bool GetLowerLimitInd(UserAccountProcessor.INotifyUi ui, string role);

        /// <summary>
        /// Returns a list of limited results to populate the manage cusip alerts dropdown
        /// </summary>
        /// <param name="emmaAccount"></param>
        /// <param name="ui"></param>
        /// <returns></returns>
        List<CusipAlertLimit> GetGroupCusipLimit(EmmaAccount emmaAccount, UserAccountProcessor.INotifyUi ui);

        /// <summary>
        /// Sets the logged in user account
        /// </summary>
        /// <param name="userAccountId"></param>
        /// <returns></returns>
        EmmaAccount SetUserAccount(string userAccountId);

        /// <summary>
        /// Returns the logged in user account
        /// </summary>
        /// <param name="userAccountId"></param>
        /// <returns></returns>
        EmmaAccount GetUserAccount(string userAccountId);
    }
}
