/*
 * Three-letter month abbreviations as static string fields. They are fields rather than constants,
 * so they are read at run time and cannot serve where a compile-time constant is required, such as
 * a switch case label.
 */
namespace NorroRen.BusinessModel.Model.FinancialReporting
{
    public class MonthTypes
    {
        public static string Jan = "Jan";
        public static string Feb = "Feb";
        public static string Mar = "Mar";
        public static string Apr = "Apr";
        public static string May = "May";
        public static string Jun = "Jun";
        public static string Jul = "Jul";
        public static string Aug = "Aug";
        public static string Sep = "Sep";
        public static string Oct = "Oct";
        public static string Nov = "Nov";
        public static string Dec = "Dec";
    }
}
