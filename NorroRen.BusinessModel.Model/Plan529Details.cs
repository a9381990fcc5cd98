/*
 * State, issuer, issue and ABLE names describing a 529 plan entry.
 */
using System;

namespace NorroRen.BusinessModel.Model
{
	[Serializable]
	public class Plan529Details
	{
		public string State { get; set; }
		public string IssuerName { get; set; }
		public string IssueName { get; set; }
		public string AbleName { get; set; }
	}
}
