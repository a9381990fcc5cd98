/*
 * A person's first, middle and last name; the parameterless constructor leaves all three null.
 */
using System;

namespace NorroRen.BusinessModel.Model
{
	[Serializable]
	public class UserName
	{
		public UserName()
		{
		}
		public UserName(string userFirstName, string userMiddleName, string userLastName)
		{
			UserFirstName = userFirstName;
			UserMiddleName = userMiddleName;
			UserLastName = userLastName;
		}
		public string UserFirstName { get; set; }
		public string UserMiddleName { get; set; }
		public string UserLastName { get; set; }
	}
}
