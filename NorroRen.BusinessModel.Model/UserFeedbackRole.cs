/*
 * One selectable feedback role with an ID, a description and summary text.
 */
using System;

namespace NorroRen.BusinessModel.Model
{
	[Serializable()]

	public class UserFeedbackRole
	{
		public UserFeedbackRole()
		{
			
		}
		public string RoleId { get; set; }

		public string RoleDescription { get; set; }

		public string RoleSummary { get; set; }
	}
}
