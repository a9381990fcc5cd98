/*
 * Common contract for each submission: IDs, audit user and date, submitting user data, method,
 * principal company and ID, type code and status string.
 */
using NorroRen.BusinessModel.Validation;
using System;

namespace NorroRen.BusinessModel.Model
{
	public interface ISubmission
	{
		string SubmissionId { get; set; }
		string TransactionId { get; set; }
		string UpdateUser { get; set; }
        DateTime UpdateDate { get; set; }
        EmmaTORROTOUserData EmmaTORROTOUserData { get; set; }
		string SubmissionMethod { get; set; }
		string SubmittingPrincipalCompany { get; set; }
		string SubmittingPrincipalTorrotoId { get; set; }
		string Type { get; set; }
		string Status { get; set; }
	}
}
