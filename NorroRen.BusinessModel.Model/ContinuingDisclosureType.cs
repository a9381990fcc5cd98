/*
 * Top-level continuing disclosure categories with fixed numbers from 0 to 5.
 */
namespace NorroRen.BusinessModel.Model
{
	public enum ContinuingDisclosureType
	{
		Annual=0,
		Event=1,
		Undisclosed=2,
		None=3,
		ABS=4,
		BANKLOAN=5
	}
}
