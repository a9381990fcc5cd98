/*
 * Whether a CUSIP on a financial reporting submission is published or withdrawn.
 */
namespace NorroRen.BusinessModel.Model.FinancialReporting
{
	public static class FinancialReportingSubmissionCUSIPStatus
	{
		public const string PUBLISHED = "PUBLISHED";
		public const string WITHDRAWN = "WITHDRAWN";
	}
}
