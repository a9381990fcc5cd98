/*
 * Period lengths for trade date ranges, with None for no period.
 */
namespace NorroRen.BusinessModel.Enum
{
	public enum TradeDatePeriod
	{
		Daily,
		Weekly,
		Monthly,
		Quaterly,
		Yearly,
		None
	}
}
