namespace NorroRen.BusinessModel.Model
{
	/// <summary>
	/// States of a G-37 data submission: saved, submitted and accepted.
	/// </summary>
	public static class G37DataSubmissionStatusType
	{
		public const string Saved = "SAVED";
		public const string Submitted = "SUBMITTED";
		public const string Accepted = "ACCEPTED";
	}
}
