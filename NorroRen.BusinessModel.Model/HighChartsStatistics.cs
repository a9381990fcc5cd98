/*
 * Public class with no members, so it carries no data or behavior.
 */
namespace NorroRen.BusinessModel.Model
{
    public class HighChartsStatistics
    {
    }
}
