/*
 * Holds one string code that marks a disclosure as having no associated security.
 */
namespace NorroRen.BusinessModel.Model
{
    public class ContinuingDisclosureAssociatedSecurityType
    {
        public const string NoAssociatedSecurity = "NO_ASSOCIATED_SECURITY";
    }
}
