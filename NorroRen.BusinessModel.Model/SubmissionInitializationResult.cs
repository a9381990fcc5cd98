/*
 * Starting state of a submission; numbering begins at 1, so 0 matches no member.
 */
namespace NorroRen.BusinessModel.Model
{
	public enum SubmissionInitializationResult
	{
		ExistingSubmission = 1,
		NoData = 2,
		NewSubmission = 3
	}
}
