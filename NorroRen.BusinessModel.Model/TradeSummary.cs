/*
 * Trade count and par amount totals for a typed date range, sortable by SortOrder.
 */
using System;
using System.Xml.Serialization;

namespace NorroRen.BusinessModel.Model
{
	[Serializable()]

	public class TradeSummary: IComparable<TradeSummary>
	{
		public TradeSummary()
		{  
		}

		public string Type { get; set; }
		public DateTime BeginDate { get; set; }
		public DateTime EndDate { get; set; }
		public double NumberOfTrades { get; set; }
		public double ParAmount { get; set; }
		public double SortOrder { get; set; }

		/// <summary>
		/// Sorts ascending by SortOrder, with NaN before every number; other must be non-null.
		/// </summary>
		public int CompareTo(TradeSummary other)
		{
			return SortOrder.CompareTo(other.SortOrder);
		}
	}
}
