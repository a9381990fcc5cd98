/*
 * Groupings for trade statistics: most active, by state, or trade summary.
 */
namespace NorroRen.BusinessModel.Enum
{
	public enum StatisticsBy
	{
		MostActive,
		State,
		TradeSummary
	}
}
