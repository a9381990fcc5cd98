/*
 * Comparison choices for rating searches, each as display text plus a stored value, such as "Equal
 * To" and "EQ".
 */
namespace NorroRen.BusinessModel.Model
{
    public static class RatingsSearchOperation
    {
        public const string EQGTText = "Equal To Or Higher Than";
        public const string EQText = "Equal To";
        public const string EQLTText = "Equal To Or Lower Than";
        public const string EQGTValue = "EQGT";
        public const string EQValue = "EQ";
        public const string EQLTValue = "EQLT";
    }
}
