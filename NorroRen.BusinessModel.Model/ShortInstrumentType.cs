/*
 * Codes for the two short instrument kinds, ARS and VRDO.
 */
namespace NorroRen.BusinessModel.Model
{
	public static class ShortInstrumentType
	{
        public const string ARS = "ARS";
        public const string VRDO = "VRDO";
	}
}
