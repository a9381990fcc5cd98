// Stand-in for the outside Emma.UtilityCommon library's CusipValidator: checks a 6-, 8- or 9-character
// CUSIP (spaces and hyphens dropped, letters upper-cased) with the CUSIP check digit, by handing on to
// the project's own NorroRen.BusinessModel.Validation.CusipValidator. ValidCusip is the 6- or
// 9-character form (an 8-character input gets its check digit), or null.
// validateSecurity asks the real library to check the security as well; this stand-in has no security
// master to ask, so the check digit is its whole check either way.
namespace Emma.UtilityCommon
{
    public class CusipValidator : NorroRen.BusinessModel.Validation.CusipValidator
    {
        public CusipValidator(string cusip, bool cusip6Valid = true, bool validateSecurity = false)
            : base(cusip, cusip6Valid)
        {
        }

        public string ValidCusip
        {
            get { return GetValidCusip(); }
        }
    }
}
