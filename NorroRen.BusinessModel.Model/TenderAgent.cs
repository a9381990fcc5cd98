/*
 * A tender agent with an RTRS control number and a name, both plain fields behind explicit
 * properties.
 */
using System;

namespace NorroRen.BusinessModel.Model
{
	[Serializable]
	public class TenderAgent
	{
		private string _rtrsControlNumber;
		private string _name;

		public string RtrsControlNumber
		{
			get
			{
				return _rtrsControlNumber;
			}

			set
			{
				_rtrsControlNumber = value;
			}
		}

		public string Name
		{
			get
			{
				return _name;
			}

			set
			{
				_name = value;
			}
		}
	}
}
