/*
 * Identifies a submission transaction by submission ID, transaction ID and an optional posting
 * date.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace NorroRen.BusinessModel.Model
{
	[Serializable]
	public class SubscriptionTransactionIdentifier
	{
		public SubscriptionTransactionIdentifier() {}

		public SubscriptionTransactionIdentifier(string submissionId, string transactionId, DateTime? postingDate)
		{
			SubmissionId = submissionId;
			TransactionId = transactionId;
			PostingDate = postingDate;
		}

		/// <summary>
		/// Uses the submission's UpdateDate as PostingDate; submission must be non-null.
		/// </summary>
		[ExcludeFromCodeCoverage]
		public SubscriptionTransactionIdentifier(ISubmission submission) : this(submission.SubmissionId, submission.TransactionId, submission.UpdateDate) { }

		public string SubmissionId { get; set; }

		public string TransactionId { get; set; }
		
		public DateTime? PostingDate { get; set; }
	}
}
