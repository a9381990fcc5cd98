/*
 * Base class for G37 search forms. The constructor fills every criterion with a default (no
 * dealer, no form type, any reporting period), and each subclass decides through Valid which
 * changes make a usable search. A reporting period stores its year digits followed by the quarter
 * digit as one integer, so year 2020 quarter 3 is 20203, and QuarterFrom and QuarterTo expose
 * these integers.
 */
using System;
using NorroRen.Business.Utility;

namespace NorroRen.BusinessModel.Model.G37
{
    [Serializable]
    public abstract class G37SearchModel
    {
        /// <summary>
        /// Sentinel for "no dealer chosen".
        /// </summary>
        public const string NoDealerSelectedSearchCriteria = "-1";
        public const string NoFormTypeSelected = "-1";

        protected G37SearchModel()
        {
            EnteredDealerTorrotoId = string.Empty;
            // No dealer is marked by the sentinel, not by null. HasDealerName and both subclass
            // Valid checks test for this value.
            SelectedDealerTorrotoId = NoDealerSelectedSearchCriteria;
            // This default is built by the private constructor, so IsUserSelected is false and the
            // advanced Valid check does not count it as a criterion.
            ReportingPeriodStart = ReportingPeriod.AnyReportingPeriodStart;
            // AnyReportingPeriodEnd builds a new instance from the system clock on every read, so
            // this default is whichever quarter is current when the model is constructed.
            ReportingPeriodEnd = ReportingPeriod.AnyReportingPeriodEnd;
            FormType1 = NoFormTypeSelected;
        }

        public string SelectedDealerTorrotoId { get; set; }
        public string EnteredDealerTorrotoId { get; set; }
        public string FormType1 { get; set; }
        public string FormType2 { get; set; }
        public int QuarterFrom => ReportingPeriodStart.IntValue;
        public int QuarterTo => ReportingPeriodEnd.IntValue;
        public int IgnoreSubmissionPeriodCriteria { get; set; }
        public DateTime? ReceivedStart { get; set; }
        public DateTime? ReceivedEnd { get; set; }
        public ReportingPeriod ReportingPeriodStart { get; set; }
        public ReportingPeriod ReportingPeriodEnd { get; set; }
        public abstract bool Valid { get; }

        public bool HasDealerName
        {
            get { return !String.IsNullOrEmpty(SelectedDealerTorrotoId) && SelectedDealerTorrotoId != NoDealerSelectedSearchCriteria; }
        }

        /// <summary>
        /// Holds a packed year-and-quarter integer and whether the user chose it. Only the public
        /// string constructor sets IsUserSelected to true.
        /// </summary>
        public class ReportingPeriod
        {
            /// <summary>
            /// A single shared instance, which callers cannot change because its setters are
            /// private.
            /// </summary>
            public static readonly ReportingPeriod AnyReportingPeriodStart = new ReportingPeriod(19941); // January 1, 1994
            public static ReportingPeriod AnyReportingPeriodEnd => new ReportingPeriod(GetCurrentReportingPeriodIntValue(new SystemClock()));

            /// <summary>
            /// Note the argument order: quarter comes first, year second. The year is concatenated
            /// before the quarter and the result parsed, so quarter "3" with year "2020" gives
            /// 20203. Input that is not numeric makes int.Parse throw a FormatException.
            /// </summary>
            public ReportingPeriod(String quarter, String year)
            {
                IsUserSelected = true;
                IntValue = int.Parse(year + quarter);
            }

            private ReportingPeriod(int value)
            {
                IsUserSelected = false;
                IntValue = value;
            }

            public int IntValue { get; private set; }
            public bool IsUserSelected { get; private set; }

            internal static int GetCurrentReportingPeriodIntValue(ISystemClock systemClock)
            {
                // Appends the quarter number to the four-digit year as strings and then parses the
                // result. A clock in November 2020 gives "2020" plus 4, which is 20204.
                return int.Parse(systemClock.Now.Year.ToString()+GetCurrentQuarter(systemClock));
            }


            private static int GetCurrentQuarter(ISystemClock systemClock)
            {
                // Integer division maps months 1 to 3 onto quarter 1, 4 to 6 onto 2, 7 to 9 onto 3
                // and 10 to 12 onto 4. For month 8, (8-1)/3 is 2, plus 1 gives quarter 3.
                return (systemClock.Now.Month-1)/3+1;
            }
        }
    }
}
