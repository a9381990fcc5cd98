/*
 * Contract for a document file node in a parent-child tree, tracking current and original display
 * order, status, sort method and submission type.
 */
using System.Collections.Generic;

namespace NorroRen.BusinessModel.Model
{
	public interface IDocumentFileManager
	{
		int? DisplayOrder { get; set; }
		int? OriginalDisplayOrder { get; set; } 
		IDocumentFileManager Parent { get; set; }
		List<IDocumentFileManager> ChildDocuments { get; set; }
		string ParentDocumentId { get; }
		string Id { get; }
		int? Uid { get; set; }
		bool? IsNew { get; }
		string Status { get; set; }
		DocumentFileSortMethod SortMethod { get; set; }
		bool PostingDateTimeToChange { get; set; }
		string SubmissionType { get; set; }
	}
}
