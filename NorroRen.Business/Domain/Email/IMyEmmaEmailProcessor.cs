using GatewayContracts.EmmaAccountWS.Model;

namespace NorroRen.Business.Domain.Email
{
    /// <summary>
    /// Account e-mails; each call sends to the address on the account it is given, except that the
    /// address-change mail goes to both the old and the new address.
    /// </summary>
    public interface IMyEmmaEmailProcessor
    {
        /// <summary>
        /// Send an email after the email address has been changed.
        /// Send two emails - one to the old address and one to the new address.
        /// </summary>
        /// <param name="acct"></param>
        /// <param name="oldEmail">The address the account had before the change.</param>
        void SendEmailAddressChanged(EmmaAccount acct, string oldEmail);

        /// <summary>
        /// Send a confirmation email with the confirmation link.
        /// </summary>
        /// <param name="acct"></param>
        void SendConfirmationEmail(EmmaAccount acct);

        /// <summary>
        /// Send an welcome email to legacy user.
        /// </summary>
        /// <param name="acct"></param>
        void SendLegacyWelcome(EmmaAccount acct);

        /// <summary>
        /// Send an email with the temporary key for resetting the pin.
        /// </summary>
        /// <param name="tempKey"></param>
        /// <param name="to"></param>
        void SendForgotPINLink(string tempKey, string to);

        /// <summary>
        /// Send an account expiration warning email.
        /// </summary>
        /// <param name="acct"></param>
        void SendAccountExpirationWarning(EmmaAccount acct);

        /// <summary>
        /// Send an email alert for a 529 plan status change to Add.
        /// </summary>
        /// <param name="planDesc"></param>
        /// <param name="acct"></param>
        void SendAdd529Alert(string planDesc, EmmaAccount acct);

        /// <summary>
        /// Send an email alert for a 529 plan status change to Delete.
        /// </summary>
        /// <param name="planDesc"></param>
        /// <param name="acct"></param>
        void SendDelete529Alert(string planDesc, EmmaAccount acct);
    }
}
