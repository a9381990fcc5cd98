/*
 * One failed search criterion, serialized to JSON with lowercase field, message and displayField
 * names.
 */
using Newtonsoft.Json;

namespace NorroRen.BusinessModel.Validation
{
	public class CriteriaValidationError
	{
		[JsonProperty("field")]
		public string Field { get; set; }

		[JsonProperty("message")]
		public string Message { get; set; }

		[JsonProperty("displayField")]
		public string DisplayField { get; set; }
	}
}
