/*
 * Carries one email address and its unique id, tied to a reminder by user and reminder id.
 */
using System;

namespace NorroRen.Business.DataAccess.DTO
{
    [Serializable]
    public class CDReminderEmail
    {
        public string UserId { get; set; }
        public string ReminderId { get; set; }
        public string Email { get; set; }
        public string UniqueId { get; set; }
    }
}
