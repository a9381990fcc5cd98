/*
 * Holds system code constants; GWUI is the only one.
 */
namespace NorroRen.Business.Codes
{
    public static class Systems
    {
        public const string GWUI = "GWUI";
    }
}
