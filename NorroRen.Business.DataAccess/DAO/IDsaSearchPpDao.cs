/*
 * Declares lookups for DSA issue descriptions, an issuer's issues, and C9 security info for a list
 * of CUSIP-6 values.
 */
using System.Collections.Generic;
using NorroRen.Business.DataAccess.DTO;
using NorroRen.BusinessModel.Model;

namespace NorroRen.Business.DataAccess.DAO
{
    public interface IDsaSearchPpDao
    {
        DsaIssueInfo GetDsaDesc(string issueId);
        DsaIssueInfo GetDsaDescForSecurity(string securityId);
        List<IssuerIssue> GetIssuerIssues(string ihomeIssuerId, string ihomeIssuerType);
        /// <summary>
        /// The two flags exclude matured or completely called securities.
        /// </summary>
        List<C9InfoPp> GetSecurityC9sByCusip6(List<string> cusip6s, bool excludeMatured, bool excludeCompletelyCalled);
    }
}
