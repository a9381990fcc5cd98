namespace NorroRen.Business.Domain.Alert
{
    /// <summary>
    /// Sends alert e-mails tied to CUSIP subscriptions.
    /// </summary>
    public interface IEmmaAlerter
    {
        /// <summary>
        /// Send a single alert confirmation email, used by the save cusip alert library table and the MyEmma my saved alerts data table
        /// </summary>
        /// <param name="cusip"></param>
        /// <param name="email"></param>
        /// <param name="userAccountId"></param>
        void SendSingleSecurityConfirmationEmailToUser(string cusip, string email, string userAccountId);
    }
}
