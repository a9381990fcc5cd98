/*
 * One feedback message from a site visitor: when and on which site page it was sent, contact
 * details, subject and text, role, and whether they may be contacted.
 */
using System;

namespace NorroRen.BusinessModel.Model
{
	[Serializable()]

	public class UserFeedBack
	{
		public UserFeedBack()
		{
			
		}
		public DateTime FeedBackDate { get; set; }

		public string SiteId { get; set; }

		public string SitePage { get; set; }

		public string FirstName { get; set; }

		public string LastName { get; set; }

		public string EmailAddress { get; set; }

		public string PhoneNumber { get; set; }

		public string Subject { get; set; }

		public string Message { get; set; }

		public string Role { get; set; }

		public bool MayContactFlag { get; set; }

		public string OtherRole { get; set; }
		
	}
}
