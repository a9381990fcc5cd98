/*
 * Declares a single check that maps a user-agent string to a true or false result.
 */
namespace NorroRen.Business.Utility
{
    public interface IBrowserCheck
    {
        bool UpLevelBrowser(string userAgent);
    }
}
