/*
 * How a continuing disclosure names its reporting period, with a separate invalid member.
 */
namespace NorroRen.BusinessModel.Model
{
    public enum ContinuingDisclosurePeriodType
    {
        quarterly,
        yearEnded,
        otherPeriodBeginning,
        monthBeginning,
        asOf,
        invalid
    }
}
