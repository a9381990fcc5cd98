/*
 * Rankings and market splits used to filter trade statistics.
 */
namespace NorroRen.BusinessModel.Enum
{
	public enum FilteredBy
	{
		SecuritiesbyParAmount,
		SecuritiesbyNumberofTrades,
		IssuersbyParAmount,
		IssuersbyNumberofTrades,
		Primary,
		Secondary
	}
}
