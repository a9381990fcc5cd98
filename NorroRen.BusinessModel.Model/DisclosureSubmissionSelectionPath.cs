/*
 * Values telling whether a submitter starts with a known nine-character CUSIP or not.
 */
namespace NorroRen.BusinessModel.Model
{
    public static class DisclosureSubmissionSelectionPath
    {
        public const string KnowCusip9 = "KNOWCUSIP9";
        public const string DontKnowCusip9 = "DONOTKNOW";
    }
}
