/*
 * Declares reads for one transaction and issue: submitter securities, retail order periods and
 * refunded securities.
 */
using NorroRen.BusinessModel.Model;
using NorroRen.BusinessModel.Model.ROP;
using System.Collections.Generic;


namespace NorroRen.Business.DataAccess.DAO
{
    public interface ISubmitterSecurityDAO
    {
        /// <summary>
        /// Also returns the Security list through an out parameter, which the implementation must
        /// assign.
        /// </summary>
        List<SubmitterSecurity> GetSubmitterSecuritiesByTransactionIdAndIssueId(string transactionId, string issueId, out List<Security> securities);

        List<G32RetailOrderPeriod> GetSecurityRetailOrderPeriods(string transactionId, string issueId);

        List<RefundedSecurity> GetG32RefundedSecurities(string transactionId, string issueId);
    }
}
