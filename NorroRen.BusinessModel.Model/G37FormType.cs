/*
 * Display codes for G-37 form variants; the values contain hyphens, such as "G-37x".
 */
namespace NorroRen.BusinessModel.Model
{
	public static class G37FormType
	{
		public const string G37x = "G-37x"; // ext
		public const string G38t = "G-38t"; // tax
		public const string G37 = "G-37"; // non-ext/tax
	}
}
