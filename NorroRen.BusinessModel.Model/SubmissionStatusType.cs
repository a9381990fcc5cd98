/*
 * Submission status strings; these are static fields, not const, so they cannot be switch case
 * labels.
 */
namespace NorroRen.BusinessModel.Model
{
	public static class SubmissionStatusType
	{
		public static string PUBLISHED = "PUBLISHED";
		public static string CANCELED = "CANCELED";
		public static string TEST = "TEST";
		public static string NOTPUBLISHED = "NOTPUBLISHED";
		public static string SUBMITTED = "SUBMITTED";
		public static string SAVED = "SAVED";
	}
}
