/*
 * String codes for kinds of security selection, from CUSIP-based through 529, ABLE, OTHERMFS and
 * search.
 */
namespace NorroRen.BusinessModel.Model
{
	public static class SecurityTypes
	{
		public const string Cusip9 = "CUSIP9";
		public const string NonCusip = "NONCUSIP";
		public const string CUSIP6 = "CUSIP6";
		public const string Plan529 = "529";
		public const string OtherMFS = "OTHERMFS";
		public const string Able = "ABLE";
		public const string Search = "SEARCH";
	}
}
