/*
 * Pairs a search field with its validation message.
 */
namespace NorroRen.BusinessModel.Validation
{
	public class SearchValidationMessage
	{
		public string ValidationField { get; set; }
		public string ValidationMessage { get; set; }
	}
}
