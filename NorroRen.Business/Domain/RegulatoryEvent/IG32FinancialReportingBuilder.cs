/*
 * Builds G32 and financial reporting security detail for a cusip9;
 * ISecurityDetailsCommon.BuildG32FinancialReporting has the same signature.
 */
using NorroRen.BusinessModel.Model;

namespace NorroRen.Business.Domain.RegulatoryEvent
{
    public interface IG32FinancialReportingBuilder
    {
        G32AndFinancialReportingSecurityDetail Build(string cusip9);
        
    }
}
