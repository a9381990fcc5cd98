/*
 * Short codes for submission kinds; most are two letters, such as "CD" for continuing disclosure,
 * while G37 and G45 use three, and Short is "AV".
 */
namespace NorroRen.BusinessModel.Model
{
	public static class SubmissionType
	{
		public const string Short = "AV";

        public const string PrimaryMarketDisclosure = "PM";

        public const string AdvanceRefundingDisclosure = "AR";

        public const string ContinuingDisclosure = "CD";

        public const string FinancialReportingDisclosure = "FR";

		public const string PreSale = "PS";

		public const string G37 = "G37";

		public const string G45 = "G45";
	}
}
