using NorroRen.Business.DataAccess.DTO;
using NorroRen.Business.Domain;
using Xunit;

namespace NorroRen.Tests.Business
{
    // When the next CD filing-reminder e-mail goes out (today passed explicitly).
    public class CdReminderDateCalculatorTests
    {
        private static CDReminder Reminder(string due, string frequency = "NOREPEAT", string lastSent = null, string next = null)
        {
            // ReminderDays 10 puts the planned send date 10 days before the due date: 2024-06-30
            // gives 2024-06-20.
            return new CDReminder { DueDate = D.T(due), ReminderDays = 10m, Frequency = frequency, LastEmailSentDate = D.N(lastSent), NextEmailSendDate = D.N(next) };
        }

        /// <summary>
        /// Up to due − 10 the reminder goes out on due − 10 (06-20). After that and before the due
        /// date it goes out the day before the due date (06-29). After the due date it goes out
        /// today (07-05).
        /// </summary>
        [Theory]
        [InlineData("2024-06-01", "2024-06-20")]
        [InlineData("2024-06-25", "2024-06-29")]
        [InlineData("2024-07-05", "2024-07-05")]
        public void AnUnsentReminderGoesOutOnItsDayTheDayBeforeTheDueDateOrToday(string today, string expected)
        {
            var reminder = Reminder("2024-06-30");

            new CDReminderDateCalculator().CalcNextEmailSendDate(reminder, D.T(today));

            Assert.Equal(D.T(expected), reminder.NextEmailSendDate);
        }

        /// <summary>
        /// A send on the planned date moves NOREPEAT to the day before due (06-29), and after that
        /// to null. QUARTERLY moves the due date three months (03-31 to 06-30) and gives 06-20.
        /// YEARLY gives 2025-06-20. A planned date not yet reached (06-25 with today 06-21) stays.
        /// </summary>
        [Theory]
        [InlineData("NOREPEAT", "2024-06-30", "2024-06-20", "2024-06-20", "2024-06-20", "2024-06-29")]
        [InlineData("NOREPEAT", "2024-06-30", "2024-06-29", "2024-06-29", "2024-06-29", null)]
        [InlineData("QUARTERLY", "2024-03-31", "2024-03-30", "2024-03-30", "2024-04-01", "2024-06-20")]
        [InlineData("YEARLY", "2024-06-30", "2024-06-29", "2024-06-29", "2024-07-01", "2025-06-20")]
        [InlineData("QUARTERLY", "2024-06-30", "2024-06-20", "2024-06-25", "2024-06-21", "2024-06-25")]
        public void AfterASendTheNextDateRollsWithTheFrequencyOnlyOnceThePlannedDateWasReached(string frequency, string due, string lastSent, string next, string today, string expected)
        {
            var reminder = Reminder(due, frequency, lastSent, next);

            new CDReminderDateCalculator().CalcNextEmailSendDate(reminder, D.T(today));

            Assert.Equal(D.N(expected), reminder.NextEmailSendDate);
        }

        [Fact]
        public void ASentReminderWithoutReminderDaysKeepsItsNextDate()
        {
            // With no ReminderDays, the stored next date of a sent reminder is kept.
            var reminder = Reminder("2024-06-30", lastSent: "2024-06-20", next: "2024-06-20");
            reminder.ReminderDays = null;

            new CDReminderDateCalculator().CalcNextEmailSendDate(reminder, D.T("2024-06-21"));

            Assert.Equal(D.T("2024-06-20"), reminder.NextEmailSendDate);
        }

        [Fact]
        public void AnUnchangedReminderKeepsItsStoredDateAndAChangedOneStartsOver()
        {
            var calculator = new CDReminderDateCalculator();
            var stored = Reminder("2024-06-30", next: "2024-06-29");
            var same = Reminder("2024-06-30");
            var moved = Reminder("2024-07-31");

            // "same" has the stored due date and takes the stored 06-29. "moved" has a new due
            // date of 07-31 and is worked out again: 07-31 − 10 = 07-21.
            calculator.CalcNextEmailSendDate(same, D.T("2024-06-01"), stored);
            calculator.CalcNextEmailSendDate(moved, D.T("2024-06-01"), stored);

            Assert.Equal(D.T("2024-06-29"), same.NextEmailSendDate);
            Assert.Equal(D.T("2024-07-21"), moved.NextEmailSendDate);
        }
    }
}
