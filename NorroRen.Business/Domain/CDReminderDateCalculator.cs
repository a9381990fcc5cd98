/*
 * Sets a reminder's NextEmailSendDate in place. Before any email of the current window, the date
 * is the due date minus ReminderDays. If that date has passed, it moves to the day before the due
 * date, or to today. After an email has gone out, the Frequency value decides how the due date is
 * reused or rolled forward, and GetNextEmailSendDate picks the date. The three-argument overload
 * keeps the stored date unless the schedule inputs changed.
 */
using System;
using NorroRen.Business.DataAccess.DTO;

namespace NorroRen.Business.Domain
{

    public class CDReminderDateCalculator : ICDReminderDateCalculator
    {

        public void CalcNextEmailSendDate(CDReminder reminder, DateTime today)
        {
            if (reminder.DueDate.HasValue && reminder.ReminderDays.HasValue)
            {
                // Example: a due date of 31 March with 10 reminder days gives 21 March. A reminder
                // never sent, or last sent before 21 March, takes this path.
                var dateWhenSendOfNextEmailisAllowed = reminder.DueDate.Value.AddDays(-(double) reminder.ReminderDays.Value);

                if (reminder.LastEmailSentDate == null
                    || reminder.LastEmailSentDate < dateWhenSendOfNextEmailisAllowed)
                {
                    if (dateWhenSendOfNextEmailisAllowed >= today)
                    {
                        reminder.NextEmailSendDate = dateWhenSendOfNextEmailisAllowed;
                        return;
                    }
                    // Continuing the example, on 25 March the window start has passed, so 30 March
                    // is chosen. From 31 March on, today is used.
                    if (reminder.DueDate.Value.AddDays(-1) >= today)
                    {
                        reminder.NextEmailSendDate = reminder.DueDate.Value.AddDays(-1);
                        return;
                    }
                    if (reminder.DueDate.Value.AddDays(-1) < today)
                    {
                        reminder.NextEmailSendDate = today;
                        return;
                    }
                }
            }

            if (reminder.LastEmailSentDate != null && reminder.ReminderDays.HasValue)
            {
                // Rescheduling happens only once the last send has reached the scheduled date,
                // compared by calendar day. Frequency values other than the three below leave the
                // date unchanged.
                if (reminder.NextEmailSendDate == null
                    || reminder.LastEmailSentDate.Value.Date >= reminder.NextEmailSendDate.Value.Date)
                {
                    if (reminder.Frequency == "NOREPEAT")
                    {
                        if (reminder.DueDate != null)
                        {
                            reminder.NextEmailSendDate = GetNextEmailSendDate(reminder.ReminderDays, today, reminder.DueDate.Value);
                        }
                    }
                    if (reminder.Frequency == "QUARTERLY")
                    {
                        if (reminder.DueDate != null)
                        {
                            var nearestDate = reminder.DueDate.Value;

                            // The due date rolls forward until the day before it is after today.
                            // AddMonths clamps the day, so 31 January becomes 30 April, then 30
                            // July.
                            while (nearestDate.AddDays(-1) <= today)
                            {
                                nearestDate = nearestDate.AddMonths(3);
                            }

                            reminder.NextEmailSendDate = GetNextEmailSendDate(reminder.ReminderDays, today, nearestDate);
                        }
                    }
                    if (reminder.Frequency == "YEARLY")
                    {
                        if (reminder.DueDate != null)
                        {
                            var nearestDate = reminder.DueDate.Value;

                            while (nearestDate.AddDays(-1) <= today)
                            {
                                nearestDate = nearestDate.AddMonths(12);
                            }

                            reminder.NextEmailSendDate = GetNextEmailSendDate(reminder.ReminderDays, today, nearestDate);
                        }
                    }
                }
            }
        }

        public DateTime? GetNextEmailSendDate(decimal? reminderDays, DateTime today, DateTime dueDate)
        {
            // ReminderDays must have a value, and both callers here check this before calling.
            var nextEmailSendDate = dueDate.AddDays((double) (-reminderDays).Value);

            if (nextEmailSendDate > today)
            {
                return nextEmailSendDate;
            }
            // The result must be strictly after today. With a due date of 30 April and 10 days, 25
            // April gives 29 April, and 29 April gives null.
            if (dueDate.AddDays(-1) > today)
            {
                return dueDate.AddDays(-1);
            }

            return null;
        }

        public void CalcNextEmailSendDate(CDReminder reminder, DateTime today, CDReminder existingReminder)
        {
            if (existingReminder.DueDate != reminder.DueDate
                || existingReminder.Frequency != reminder.Frequency
                || existingReminder.ReminderDays != reminder.ReminderDays
                )
            {
                // Clearing the date first lets the rescheduling branch run, because that branch
                // accepts a null NextEmailSendDate.
                reminder.NextEmailSendDate = null;
                CalcNextEmailSendDate(reminder, today);
                return;
            }
            
            reminder.NextEmailSendDate = existingReminder.NextEmailSendDate;
        }
    }
}
