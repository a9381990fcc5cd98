/*
 * Holds two one-letter string constants, TORROTO and IHOME, as type codes.
 */
namespace NorroRen.BusinessModel.Model
{
    public class IHomeIdType
    {
        public const string TORROTO = "M";
        public const string IHOME = "G";
    }
}
