/*
 * Defines issuer lookups by CUSIP-6, from security master or from submissions, and an issuer with
 * its securities.
 */
using NorroRen.BusinessModel.Model;

namespace NorroRen.Business.DataAccess.DAO
{
    public interface IIssuerDAO
    {
        Issuer GetIssuerFromSecurityMaster(string cusip6);
        Issuer GetSubmissionIssuerByCusip6(string cusip6);
        IssuerWithSecurities GetIssuerDetailsWithSecuritiesForAGivenCusip(string cusip6);
    }
}
