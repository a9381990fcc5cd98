/*
 * How a submission session begins: new, modify or open saved.
 */
namespace NorroRen.BusinessModel.Model
{
	public enum SubmissionStartSelectionType
	{
		NEW = 0,
		MODIFY = 1,
		OPENSAVED = 2
	}
}
