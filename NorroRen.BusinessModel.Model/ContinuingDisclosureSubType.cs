/*
 * Detailed kinds of continuing disclosure: annual and periodic financial filings, listed events
 * such as defaults, calls and rating changes, failure notices, and ABS and bank loan kinds.
 */
namespace NorroRen.BusinessModel.Model
{
	/// <summary>
	/// Each member has an explicit int value, so the numbers stay fixed if members are reordered; a
	/// new member needs its own unused number, the next free one being 51.
	/// </summary>
	public enum ContinuingDisclosureSubType : int
	{
		Annual = 0,
		Audited = 1,
		Disclosure_Failure = 2,
		Quarterly = 3,
		PeriodicOther = 4,
		ChangeFiscalYear = 5,
		ChangeAccountingStandard = 6,
		Interim = 7,
		Budget = 8,
		InvestmentPolicy = 9,
		MaterialProvided=10,
		ConsultantReports=11,
		PI_Delinquency=12,
		Nonpayment_Default=13,
		Debt_Service_Reserve_Draw=14,
		Credit_Enhancement_Draw=15,
		Substitution=16,
		Adverse_Tax_Opinion=17,
		Rights_Modification=18,
		Bond_Call=19,
		Defeasance=20,
		Release_Substitution_Or_Sale=21,
		Rating_Change=22,
		MergerAcquisition=23,
		Bankruptcy=24,
		TrusteeChange=25,
		OtherEvent=26,
		ObligatedPerson=27,
		Amendment=28,
		InvestorNotice=29,
		IRSCommunication=30,
		TenderOffer=31,
		Bid=32,
		Capital=33,
		Litigation=34,
		PartyChange=35,
		PartyChangeTender=36,
		Merger=37,
		Derivative=38,		
		None=39,
		CategoryUnreported = 40,
		FailureToProvideEventFilingInformation=41,
		InitialAbs=42, // ABS and Bank loan
		QuarterlyAbs=43,
		AnnualAbs=44,
		OtherAbs=45,
		BankLoan=46,
		FinObligIncurrence = 47,
		FinObligDiff = 48,
		BankLoanPre = 49, // ABS and Bank loan	
		EventsEnableAssetRepresentationsReview = 50
	}
}
