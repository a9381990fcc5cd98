/*
 * A search result pairing an issue with whether its issuer submitted it.
 */
using System;

namespace NorroRen.BusinessModel.Model
{
	[Serializable]
	public class Plan529OtherMFSSearchResult
	{
		public Issue Issue { get; set; }		
		public bool IssuerSubmitted { get; set; }
	}
}
