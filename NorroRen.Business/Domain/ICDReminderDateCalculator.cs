/*
 * Declares calculation of a CD reminder's next email send date from today, optionally given an
 * existing reminder.
 */
using System;
using NorroRen.Business.DataAccess.DTO;

namespace NorroRen.Business.Domain
{
    public interface ICDReminderDateCalculator
    {
         void CalcNextEmailSendDate(CDReminder reminder, DateTime today);
         void CalcNextEmailSendDate(CDReminder reminder, DateTime today, CDReminder existingReminder);
    }
}
