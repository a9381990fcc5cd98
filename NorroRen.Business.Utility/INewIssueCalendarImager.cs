/*
 * Declares two ways to turn a text into a base64 string, one also taking a maximum text length.
 */
namespace NorroRen.Business.Utility
{
    public interface INewIssueCalendarImager
    {
        string GetBase64Image(string text);
        string GetBase64Image(string text, int maxTextLength);
    }
}
