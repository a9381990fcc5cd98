/*
 * Kinds of undertaking provider; INVALID is listed first, so the default value is INVALID.
 */
namespace NorroRen.BusinessModel.Model
{
    public enum CDUndertakingProviderType
    {
        INVALID,
        ISSUER,
        PERSON,
        OTHER
    }
}
