using System;
using Newtonsoft.Json;
using System.Xml.Serialization;

namespace NorroRen.BusinessModel.Model
{
	[Serializable]
	public class EntityWithMaturityDateRange
	{
		/// <summary>
		/// This initial maturity date is the maturity date of the first bond sold in an issuance
		/// </summary>
		[XmlElement(ElementName = "InlMatDt")]
		public DateTime? InitialMaturityDate { get; set; }

		/// <summary>
		/// The final maturity date is the maturity date of the last bond sold in a recently submitted issuance.
		/// </summary>
		[XmlElement(ElementName = "FnlMatDt")]
		public DateTime? FinalMaturityDate { get; set; }

		public string MaturityDateRange
		{
			get
			{
				// Only one date set gives that full date. Equal dates give one full date.
				// Different dates give years only, for example 06/01/2020 and 06/01/2035 give
				// "2020 to 2035". Dates in the same year but on different days give "2020 to
				// 2020".
				if (this.InitialMaturityDate == null && this.FinalMaturityDate == null)
				{
					return "Unavailable";
				}
				else if (this.InitialMaturityDate != null && this.FinalMaturityDate == null)
				{
					return String.Format("{0:MM/dd/yyyy}", this.InitialMaturityDate);
				}
				else if (this.InitialMaturityDate == null && this.FinalMaturityDate != null)
				{
					return String.Format("{0:MM/dd/yyyy}", this.FinalMaturityDate);
				}
				else if (this.InitialMaturityDate == this.FinalMaturityDate)
				{
					return string.Format("{0:MM/dd/yyyy}", this.InitialMaturityDate);
				}
				else
				{
					return String.Format("{0} to {1}", string.Format("{0:yyyy}", this.InitialMaturityDate),
						String.Format("{0:yyyy}", this.FinalMaturityDate));
				}

			}
		}
	}
}
