/*
 * Holds one continuing-disclosure reminder for a user and issuer, together with the email
 * addresses and ids it is sent to. Disclosure type and frequency are stored as short uppercase
 * codes from the constants below. Read-only properties turn those codes into display labels. The
 * constructor starts both lists empty, so callers can add to them without checking for null.
 */
using System;
using System.Collections.Generic;

namespace NorroRen.Business.DataAccess.DTO
{
    [Serializable]
    public class CDReminder
    {
        public string UserId { get; set; }
        public string ReminderId { get; set; }
        public string TorrotoId { get; set; }
        public string DisclosureType { get; set; }
        public DateTime? DueDate { get; set; }
        public DateTime? NextDueDate { get; set; }
        public decimal? ReminderDays { get; set; }
        public string Frequency { get; set; }
        public string Description { get; set; }
        public DateTime? LastEmailSentDate { get; set; }
        public DateTime? NextEmailSendDate { get; set; }

        public List<string> Emails { get; set; }
        public List<string> UniqueIds { get; set; }

        public const string DISC_TYPE_ANNUAL = "ANNUAL";
        public const string DISC_TYPE_AUDITED = "AUDITED";
        public const string DISC_TYPE_OTHER = "OTHER";

        public const string FREQUENCY_NOREPEAT = "NOREPEAT";
        public const string FREQUENCY_YEARLY = "YEARLY";
        public const string FREQUENCY_QUARTERLY = "QUARTERLY";

        /// <summary>
        /// Short label for the disclosure code; OTHER gives the same "Other" text as the long form.
        /// A null or unknown code matches no case and yields an empty string.
        /// </summary>
        public string DisclosureTypeFormat
        {
            get
            {
                switch (DisclosureType)
                {
                    case DISC_TYPE_ANNUAL:
                        return "Annual Financial";
                    case DISC_TYPE_AUDITED:
                        return "Audited Financial";
                    case DISC_TYPE_OTHER:
                        return DISC_TYPE_OTHER_LONG;
                }
                return string.Empty;
            }
        }

        public const string DISC_TYPE_ANNUAL_LONG = "Annual Financial Information and Operating Data";
        public const string DISC_TYPE_AUDITED_LONG = "Audited Financial Statements or ACFR";
        public const string DISC_TYPE_OTHER_LONG = "Other";


        /// <summary>
        /// Full label for the disclosure code, such as "Audited Financial Statements or ACFR" for
        /// AUDITED; any other code, or null, gives an empty string.
        /// </summary>
        public string DisclosureTypeFormatLong
        {
            get
            {
                switch (DisclosureType)
                {
                    case DISC_TYPE_ANNUAL:
                        return DISC_TYPE_ANNUAL_LONG;
                    case DISC_TYPE_AUDITED:
                        return DISC_TYPE_AUDITED_LONG;
                    case DISC_TYPE_OTHER:
                        return DISC_TYPE_OTHER_LONG;
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// Label for the frequency code, e.g. QUARTERLY gives "Quarterly"; an unrecognised or null
        /// code gives an empty string.
        /// </summary>
        public string FrequencyFormat
        {
            get
            {
                switch (Frequency)
                {
                    case FREQUENCY_NOREPEAT:
                        return "No Repeat";
                    case FREQUENCY_YEARLY:
                        return "Yearly";
                    case FREQUENCY_QUARTERLY:
                        return "Quarterly";
                }
                return string.Empty;
            }
        }

        public CDReminder()
        {
            Emails = new List<string>();
            UniqueIds = new List<string>();
        }
    }
}
