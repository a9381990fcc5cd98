/*
 * Kinds of search input: a nine- or six-character CUSIP, or a free keyword.
 */
namespace NorroRen.BusinessModel.Model
{
	public enum Keyword
	{
        Cusip9,
		Cusip6,
		Keyword
    }
}
