/*
 * Read-only settings for a jumbotron cookie's name and value, plus two display flags.
 */
namespace NorroRen.Business.Domain
{
    public interface IJumbotronCookieConfig
    {
        string JumbotronCookieName { get; }
        string JumbotronCookieValue { get; }
        bool JumbotronShow { get; }
        bool UseCurrentJumbotron { get; }
    }
}
