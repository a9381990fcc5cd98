/*
 * Document states; Archived is stored as "NOTCURRENT", not "ARCHIVED".
 */
namespace NorroRen.BusinessModel.Model
{
	public static class DocumentStatus
	{
		public const string Current = "CURRENT";
		public const string Archived = "NOTCURRENT";
		public const string Removed = "REMOVED";
	}
}
