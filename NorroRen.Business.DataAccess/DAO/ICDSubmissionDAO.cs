/*
 * Declares lookups of issuers and of securities with issues, each keyed by a transaction id.
 */
using System.Collections.Generic;
using NorroRen.BusinessModel.Model;

namespace NorroRen.Business.DataAccess.DAO
{
    public interface ICDSubmissionDAO
    {
        List<Issuer> GetIssuers(string transactionId);
        List<SecurityAndIssue> GetSecuritiesAndIssues(string transactionId);
    }
}
