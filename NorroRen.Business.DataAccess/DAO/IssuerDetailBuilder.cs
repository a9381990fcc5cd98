/*
 * Resolves an issuer for a CUSIP6 by trying the submission lookup first and querying the security
 * master only when that returns null. The result is null if both find nothing.
 */
using NorroRen.BusinessModel.Model;

namespace NorroRen.Business.DataAccess.DAO
{
    public class IssuerDetailBuilder
    {
        public static Issuer GetIssuerByCusip6FromSubmissionIssueOrSecurityMaster(string cusip6String)
        {
            var dao = new IssuerDAO();
            var issuer = dao.GetSubmissionIssuerByCusip6(cusip6String);

            // If no issuer in submission, try security master
            if (issuer == null)
            {
                issuer = dao.GetIssuerFromSecurityMaster(cusip6String);
            }
            return issuer;
        }
    }
}
