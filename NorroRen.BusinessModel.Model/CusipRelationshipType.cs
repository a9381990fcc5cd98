/*
 * String codes for how a CUSIP relates to others, covering refunding relationships and continuing
 * disclosure, whose stored code is the short "CD".
 */
namespace NorroRen.BusinessModel.Model
{
    public class CusipRelationshipType
    {
        public const string REFUNDED_ORIGINAL = "REFUNDED_ORIGINAL";
        public const string REFUNDING = "REFUNDING";
        public const string REFUNDED_NEW = "REFUNDED_NEW";
        public const string UNREFUNDED_NEW = "UNREFUNDED_NEW";
        public const string CONTINUING_DISCLOSURE = "CD";
    }
}
