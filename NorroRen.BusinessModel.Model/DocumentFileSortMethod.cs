/*
 * Ways to order document files: display order, posting date, version, receive date or original
 * order.
 */
namespace NorroRen.BusinessModel.Model
{
	public enum DocumentFileSortMethod
	{
		Original,
		DisplayOrderDesc,
		DisplayOrderAsc,
		PostingDateDesc,
		PostingDateAsc,
		DOCUMENT_ORDER_DATE,
		VERSION_NUMBER,
		ReceiveDateFromIssuerAscending,
		DefaultDescending
	}
}
