/*
 * Identifies a document by document, submission and transaction IDs, serialized under short XML
 * element names.
 */
using System.Xml.Serialization;
namespace NorroRen.BusinessModel.Model
{
	public interface IDocument
	{

		[XmlElement("DocId")]
		string DocumentId { get; set; }

		[XmlElement("SubId")]
		string SubmissionId { get; set; }

		[XmlElement("TranId")]
		string TransactionId { get; set; }

	}
}
