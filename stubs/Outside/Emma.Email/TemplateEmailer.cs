// Stand-in for the outside Emma.Email library: fills a named template from a templates file and
// sends it with System.Net.Mail (delivery as the program's system.net/mailSettings say).
// Templates file: <templates><template name="..." subject="..." html="true|false">body</template></templates>;
// each [KEY] in a subject or body is replaced by the value given for KEY.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Net.Configuration;
using System.Net.Mail;
using System.Xml.Linq;

namespace Emma.Email
{
    public interface ITemplateEmailer
    {
        void LoadTemplates(string fileName);
        void FormatAndSend(string from, string to, string templateName, Dictionary<string, string> substitutions, IEnumerable<Attachment> attachments);
    }

    public class TemplateEmailer : ITemplateEmailer
    {
        private readonly Dictionary<string, XElement> _templates = new Dictionary<string, XElement>();

        /// <summary>
        /// A relative file name is taken from the program's base directory.
        /// </summary>
        public void LoadTemplates(string fileName)
        {
            var path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, fileName);
            foreach (var template in XDocument.Load(path).Root.Elements("template"))
            {
                _templates[(string)template.Attribute("name")] = template;
            }
        }

        public void FormatAndSend(string from, string to, string templateName, Dictionary<string, string> substitutions, IEnumerable<Attachment> attachments)
        {
            XElement template;
            if (!_templates.TryGetValue(templateName, out template))
            {
                throw new ArgumentException("No e-mail template named '" + templateName + "'.", "templateName");
            }
            using (var message = new MailMessage(from, to))
            {
                message.Subject = Fill((string)template.Attribute("subject"), substitutions);
                message.Body = Fill(template.Value, substitutions);
                message.IsBodyHtml = (bool?)template.Attribute("html") ?? false;
                foreach (var attachment in attachments ?? new Attachment[0])
                {
                    message.Attachments.Add(attachment);
                }
                using (var client = new SmtpClient())
                {
                    ApplyPickupDirectorySettings(client);
                    if (client.DeliveryMethod == SmtpDeliveryMethod.SpecifiedPickupDirectory)
                    {
                        Directory.CreateDirectory(client.PickupDirectoryLocation);
                    }
                    client.Send(message);
                }
            }
        }

        /// <summary>
        /// Mono's SmtpClient takes only the network part of system.net/mailSettings/smtp and accepts only
        /// an absolute pickup folder: this applies a configured pickup-folder delivery, a relative folder
        /// being under the program's directory.
        /// </summary>
        private static void ApplyPickupDirectorySettings(SmtpClient client)
        {
            var smtp = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None).GetSection("system.net/mailSettings/smtp") as SmtpSection;
            if (smtp != null && smtp.DeliveryMethod == SmtpDeliveryMethod.SpecifiedPickupDirectory)
            {
                client.DeliveryMethod = SmtpDeliveryMethod.SpecifiedPickupDirectory;
                client.PickupDirectoryLocation = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, smtp.SpecifiedPickupDirectory.PickupDirectoryLocation);
            }
        }

        private static string Fill(string text, Dictionary<string, string> substitutions)
        {
            foreach (var pair in substitutions ?? new Dictionary<string, string>())
            {
                text = text.Replace("[" + pair.Key + "]", pair.Value);
            }
            return text;
        }
    }
}
