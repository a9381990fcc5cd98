/*
 * Chooses whether a short-instrument search covers ARS or VRDO securities.
 */
namespace NorroRen.BusinessModel.Model
{
	public enum ArsVrdoSearchType
	{
		ARS,
        VRDO,		
    }
}
