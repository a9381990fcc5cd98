/*
 * String codes for the two CUSIP statuses defined here: withdrawn and published.
 */
namespace NorroRen.BusinessModel.Model
{
    public class SubmissionCusipStatusType
    {
        public const string WITHDRAWN = "WITHDRAWN";
        public const string PUBLISHED = "PUBLISHED";
     }
}
