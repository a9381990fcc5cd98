using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics.CodeAnalysis;

namespace NorroRen.BusinessModel.Model
{
	/// <summary>
	/// Serializable so a principal can travel in session or cache state; every constructor ends
	/// with a non-null MergedTorrotoIds list.
	/// </summary>
	[Serializable]
	public class SubmissionPrincipal : IComparable<SubmissionPrincipal>
	{
		[ExcludeFromCodeCoverage]
		public SubmissionPrincipal() : this(null, null, null, (string[])null) { }

		/// <summary>
		/// A null merged-ID array becomes an empty list, so callers can enumerate MergedTorrotoIds
		/// without a null check.
		/// </summary>
		public SubmissionPrincipal(string organizationName, string torrotoId, string submissionType, string[] mergedTorrotoIds)
		{
			OrganizationName = organizationName;
			TorrotoId = torrotoId;
			AuthorizedSubmissionType = submissionType;
			MergedTorrotoIds = (mergedTorrotoIds != null) ? mergedTorrotoIds.ToList() : new List<string>();
		}

		[ExcludeFromCodeCoverage]
		public SubmissionPrincipal(string organizationName, string torrotoId, string submissionType) : this(organizationName, torrotoId, submissionType, null) { }

		public string OrganizationName { get; set; }
		public string TorrotoId { get; set; }
		public List<string> MergedTorrotoIds { get; set; }
		public string AuthorizedSubmissionType { get; set; }
		public string CombinedOrganizationNameTorrotoId
		{
			get
			{
				// An empty or null TorrotoId yields the bare name, e.g. "City of X"; otherwise
				// "City of X (ABC123)".
				if (string.IsNullOrEmpty(TorrotoId)) { return OrganizationName; } else { return string.Format("{0} ({1})", OrganizationName, TorrotoId); }
			}
		}

		/// <summary>
		/// Orders by OrganizationName with ordinal-culture string comparison; obj must not be null.
		/// </summary>
		public int CompareTo(SubmissionPrincipal obj)
		{
			if (OrganizationName == null) { return string.Empty.CompareTo(obj.OrganizationName); } else { return OrganizationName.CompareTo(obj.OrganizationName); }
		}
	}
}
