/*
 * Whether a financial reporting submission is tied to nine-character CUSIPs or not.
 */
namespace NorroRen.BusinessModel.Model.FinancialReporting
{
	public enum SubmissionTypeContext
	{
		Cusip9Based,
		NonCusip9Based
	}
}
