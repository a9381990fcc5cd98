/*
 * Sends account-related notification emails by handing a template name, sender, recipient and a
 * dictionary of placeholder values to an ITemplateEmailer. The constructor reads the sender
 * addresses and site base URL from configuration and loads the template file, so every send method
 * runs with templates already loaded. Each send method builds its own substitution dictionary from
 * the account or arguments plus the shared URL and help-page values, then makes one or two
 * FormatAndSend calls.
 */
using Emma.Config;
using Emma.Email;
using GatewayContracts.EmmaAccountWS.Model;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace NorroRen.Business.Domain.Email
{
    public class MyEmmaEmailProcessor : IMyEmmaEmailProcessor
    {
        /// <summary>
        /// Sender for account-lifecycle messages; the 529 alerts use _fromAlertSender instead.
        /// </summary>
        private readonly string _from;
        private readonly string _fromAlertSender;
        private readonly string _serverUrl;

        private readonly string _emmaHelpText;
        private readonly string _emmaHelpPage;

        private readonly ITemplateEmailer _templateEmailer;

        public MyEmmaEmailProcessor(IConfiguration configuration, ITemplateEmailer templateEmailer)
        {
            _from = configuration.Properties["MyEmmaEmailSenderAddress", true];
            _fromAlertSender = configuration.Properties["AlertSenderAddress", true];

            // A trailing slash is removed so that joining with "/" later gives a single separator,
            // e.g. "base/" becomes "base". Only one slash is removed, so "base//" becomes "base/".
            var url = configuration.Properties["NorroRenUrl", true];
            if (url.EndsWith("/"))
            {
                url = url.Substring(0, url.Length - 1);
            }
            _serverUrl = url;

            _emmaHelpPage = "EmmaHelp/EmmaHelp.aspx";
            _emmaHelpText = "EMMA Help";

            _templateEmailer = templateEmailer;
            // Loading happens here, once per instance, so templates are in place before any send
            // method can call FormatAndSend.
            _templateEmailer.LoadTemplates("MyEmmaEmailTemplates.xml");
        }

        /// <summary>
        /// Wires the shared Configuration.Instance and a new TemplateEmailer into the main
        /// constructor.
        /// </summary>
        [ExcludeFromCodeCoverage]
        public MyEmmaEmailProcessor()
            : this(Configuration.Instance, new TemplateEmailer())
        {
        }

        public void SendEmailAddressChanged(EmmaAccount acct, string oldEmail)
        {
            // One dictionary serves both messages, so EMAIL holds the new address even in the copy
            // sent to the old address. MSRBPHONE is read from Configuration.Instance on every
            // call, not from the configuration passed to the constructor.
            var substitution = new Dictionary<string, string>() 
            {{"EMAIL", acct.Email},
            {"SERVER", _serverUrl},
            {"EMMAHELPPAGE",_emmaHelpPage },
            {"EMMAHELPTEXT", _emmaHelpText },
            {"MSRBPHONE", Configuration.Instance.Properties["TORROTO_PHONE_CALL_CENTER"]}
            };

            _templateEmailer.FormatAndSend(_from, acct.Email, "Email Address Changed", substitution, null);
            // Runs after the send to the new address, so if that first call throws, the old
            // address gets no message.
            _templateEmailer.FormatAndSend(_from, oldEmail, "Email Address Changed", substitution, null);
        }

        public void SendConfirmationEmail(EmmaAccount acct)
        {
            // USER_ID carries acct.AccountId into the template.
            var substitution = new Dictionary<string, string>() 
            {{"SERVER", _serverUrl},
            { "USER_ID", acct.AccountId },
            {"EMMAHELPPAGE", _emmaHelpPage },
            {"EMMAHELPTEXT", _emmaHelpText },
            {"MSRBPHONE", Configuration.Instance.Properties["TORROTO_PHONE_CALL_CENTER"]}
            };

            _templateEmailer.FormatAndSend(_from, acct.Email, "Confirmation Email", substitution, null);
        }

        public void SendLegacyWelcome(EmmaAccount acct)
        {
            var substitution = new Dictionary<string, string>() 
            {{"SERVER", _serverUrl},
            { "USER_ID", acct.AccountId },
            {"EMMAHELPPAGE", _emmaHelpPage },
            {"EMMAHELPTEXT", _emmaHelpText },
            {"MSRBPHONE", Configuration.Instance.Properties["TORROTO_PHONE_CALL_CENTER"]}
            };
            // Uses the same keys as the confirmation email and differs only in the template name.
            _templateEmailer.FormatAndSend(_from, acct.Email, "Legacy Welcome", substitution, null);
        }

        public void SendForgotPINLink(string tempKey, string to)
        {
            // Builds the reset link from the trimmed base URL, e.g. server "base" and tempKey "k1"
            // give "base/MarketActivity/PinReset.aspx?id=k1".
            var pinResetLink = string.Format("{0}/{1}?id={2}", _serverUrl, "MarketActivity/PinReset.aspx", tempKey);
            var substitution = new Dictionary<string, string>() 
            {{"PIN_RESET_LINK", pinResetLink},
            {"SERVER", _serverUrl},
            {"EMMAHELPPAGE", _emmaHelpPage},
            {"EMMAHELPTEXT", _emmaHelpText},
            {"MSRBPHONE", Configuration.Instance.Properties["TORROTO_PHONE_CALL_CENTER"]}
            };
            // The recipient comes straight from the argument rather than from an account.
            _templateEmailer.FormatAndSend(_from, to, "Forgot PIN", substitution, null);
        }

        public void SendAccountExpirationWarning(EmmaAccount acct)
        {
            var substitution = new Dictionary<string, string>() 
            {{"SERVER", _serverUrl},
            { "USER_ID", acct.AccountId },
            {"EMMAHELPPAGE", _emmaHelpPage },
            {"EMMAHELPTEXT", _emmaHelpText },
            {"MSRBPHONE", Configuration.Instance.Properties["TORROTO_PHONE_CALL_CENTER"]}
            };
            // Uses the same keys as the confirmation email, under a different template name.
            _templateEmailer.FormatAndSend(_from, acct.Email, "Account Expiration Warning", substitution, null);
        }

        /// <summary>
        /// Send 529 Alert to the MyEMMA user when the user adds a 529 plan
        /// </summary>
        /// <param name="planDesc"></param>
        /// <param name="acct"></param>
        public void SendAdd529Alert(string planDesc, EmmaAccount acct)
        {
            // The 529 alert dictionaries add PLAN_NAME and leave out the help page and help text
            // keys.
            var substitution = new Dictionary<string, string>()
            {
                {"PLAN_NAME", planDesc},
                {"SERVER", _serverUrl},
                {"USER_ID", acct.AccountId },
                {"MSRBPHONE", Configuration.Instance.Properties["TORROTO_PHONE_CALL_CENTER"]}
            };
            // Alerts go out from the alert sender address rather than _from.
            _templateEmailer.FormatAndSend(_fromAlertSender, acct.Email, "Add 529 Alert", substitution, null);
        }


        /// <summary>
        /// Send 529 Alert to the MyEMMA user when the user deletes a 529 plan
        /// </summary>
        /// <param name="planDesc"></param>
        /// <param name="acct"></param>
        public void SendDelete529Alert(string planDesc, EmmaAccount acct)
        {
            var substitution = new Dictionary<string, string>()
            {
                {"PLAN_NAME", planDesc},
                {"SERVER", _serverUrl},
                {"USER_ID", acct.AccountId },
                {"MSRBPHONE", Configuration.Instance.Properties["TORROTO_PHONE_CALL_CENTER"]}
            };
            // Sends the same keys and sender as the add alert, under the "Delete 529 Alert"
            // template.
            _templateEmailer.FormatAndSend(_fromAlertSender, acct.Email, "Delete 529 Alert", substitution, null);
        }
    }
}
