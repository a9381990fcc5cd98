/*
 * A submission that also carries its list of documents.
 */
using System.Collections.Generic;

namespace NorroRen.BusinessModel.Model
{
	public interface IDocumentSubmission : ISubmission
	{
		List<Document> Documents { get; set; }
	}
}
