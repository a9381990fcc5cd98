/*
 * Lists the roles a contact record can play, such as issuer, obligor, agents, dealers, advisors
 * and submitters.
 */
namespace NorroRen.BusinessModel.Model
{
	public enum ContactType
	{
		Issuer,
		Obligor,
		Agent,
		Dealer,
		Document,
		SecondaryMarketAgent,
		Submitter,
		TORROTO,
		FormalIssuer,
		FormalObligor,
		FormalSecondaryMarketAgent,
		VOSAgent,
		FRAgent,
		PreSaleAgent,
		MunicipalAdvisor,
		underwriter,
		indenture,
		fiduciary,
		dissemination
	}
}
