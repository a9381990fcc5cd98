/*
 * Maps six official statement availability situations, mostly offering exemptions under SEC Rule
 * 15c2-12, to the string codes "1" through "6".
 */
namespace NorroRen.BusinessModel.Model
{
	/// <summary>
	/// The codes are strings, so compare against "1", not the number 1.
	/// </summary>
	public static class DocumentAvailabilityStatus
	{
		public const string OfficialStatementToBeSubmittedAfterClosingNotReceivedFromIssuerByClosing = "1";
		public const string OfficialStatementIsAvailableOnlyFromUnderwriterOfferingExemptFromSECRule15c212UnderSectiond1i = "2";
		public const string OfficialStatementNotProducedOfferingExemptFromSECRule15c212UnderSectiond1i = "3";
		public const string OfficialStatementNotProducedOfferingExemptFromSECRule15c212UnderSectiond1ii = "4";
		public const string OfficialStatementNotProducedOfferingExemptFromSECRule15c212UnderSectiond1iii = "5";
		public const string OfficialStatementNotProducedOfferingOfLessThan1000000NotSubjectToSECRule15c212 = "6";
	}
}
