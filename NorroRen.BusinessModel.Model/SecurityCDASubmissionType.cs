/*
 * Holds string codes for the CDA submission type of a security; BOTH stands for G32 disclosure and
 * financial reporting together.
 */
using System.Diagnostics.CodeAnalysis;

namespace NorroRen.BusinessModel.Model
{
    public class SecurityCDASubmissionType
    {
        public const string None = "NONE";

        public const string FinancialReporting = "FINANCIAL_REPORTING";
        public const string G32Disclosure = "G32_DISCLOSURE";
        public const string NoG32Information = "NO_G32_INFORMATION";
        public const string BothG32AndFinancialReporting = "BOTH";
    }

}
