/*
 * Describes a user's organization: its id, name, contact details, ContactType roles and the
 * earlier ids merged into it.
 */
using System;
using System.Collections.Generic;

namespace NorroRen.BusinessModel.Model
{
	/// <summary>
	/// 	EmmaUserOrganization bean.
	///		<para>
	///			Revision Def.    Date           Reason
	///			T2.0.0           08/21/11     Refactoring procedure call for for CM,PM.DSS etc.
	///		</para>
	/// </summary>
	[Serializable]
	public class EmmaUserOrganization
	{

		/// <summary>
		/// Contact objects and both lists start non-null, so role checks and
		/// GetCurrentAndOldTorrotoIds work on a fresh instance.
		/// </summary>
		public EmmaUserOrganization()
		{
			this.Phone = new Phone();
			this.Address = new Address();
			this.OrganizationRoles = new List<ContactType>();
			this.MergedTorrotoIds = new List<string>();
		}

		public string TorrotoId { get; set; }

		public string Name { get; set; }

		public Address Address { get; set; }

		public Phone Phone { get; set; }

		public List<ContactType> OrganizationRoles { get; set; }

		public List<string> MergedTorrotoIds { get; set; }

		/// <summary>
		/// Current TorrotoId comes first, even when null, followed by the merged ids in stored
		/// order.
		/// </summary>
		public List<string> GetCurrentAndOldTorrotoIds()
		{
			List<string> thesePrincipals = new List<string>() { TorrotoId };

			thesePrincipals.AddRange(MergedTorrotoIds);

			return thesePrincipals;
		}

	}
}
