/*
 * Short string codes for each document type a submission can carry, from continuing disclosure and
 * official statement documents to VRDO, ARS, pre-sale and G-37 filings.
 */
namespace NorroRen.BusinessModel.Model
{
    public static class DocumentType
    {
        /// <summary>
        /// The three continuing disclosure codes differ only by suffix: "CDD", "CDDF" for financial
        /// and "CDDE" for event, so a prefix match on "CDD" would catch all three.
        /// </summary>
        public const string ContinuingDisclosureDocument = "CDD";

        public const string ContinuingDisclosureFinancialDocument = "CDDF";

        public const string ContinuingDisclosureEventDocument = "CDDE";

        public const string OfficialStatement = "OS";

        public const string VoluntaryOfficialStatement = "VOS";

        public const string PreliminaryOfficialStatement = "POS";

        public const string AdvanceRefundingDocument = "ARD";

        public const string SupplementToOfficialStatement = "SOS";

        public const string OfficialStatementAmendment = "OSA";

        public const string MFSDisclosureDocument = "MFSDD";

		public const string MFSDisclosureDocumentSupplement = "MFSDDS";

		public const string EmptyString = "";

        /// <summary>
        /// VRDO document codes share the "VRDO-" prefix, and "VRDO-NONE" marks that no such
        /// document is available.
        /// </summary>
        public const string LettersOfCreditAgreement = "VRDO-LOC";

        public const string BondPurchaseAgreement = "VRDO-SPA";

        public const string ObligationToProvideLiquidity = "VRDO-OTHER";

        public const string DocumentNotAvailable = "VRDO-NONE";

        public const string CurrentAuctionProcedures = "ARS-DEFINE";

        public const string NoticeOfSale = "NOTICE_OF_SALE";

        public const string Advertisement = "ADVERTISEMENT";

        public const string OtherPreSaleDocument = "OTHER_POS_DOC";

        public const string G37Document = "G37";

        public const string G37XDocument = "G37X";
	}
}
