/*
 * Submission and transaction keys plus audit fields; UpdateDate here is nullable.
 */
using System;

namespace NorroRen.BusinessModel.Model
{
	public interface IG32FinancialReportingDetail
	{
		string SubmissionId { get; set; }
		string TransactionId { get; set; }
		DateTime? UpdateDate { get; set; }
		string UpdateUser { get; set; }
	}
}
