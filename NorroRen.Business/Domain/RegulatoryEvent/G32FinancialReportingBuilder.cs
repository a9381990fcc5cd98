using NorroRen.Business.DataAccess.DAO;
using NorroRen.BusinessModel.Model;

namespace NorroRen.Business.Domain.RegulatoryEvent
{
    /// <summary>
    /// Builds a security's G-32 disclosure and financial reporting details. A CUSIP9 that carries a
    /// G-32/remarketing NCIC combination takes its G-32 details and declaration flag from the
    /// remarketing records, any other from its new issue; the financial reporting details always
    /// come from the new issue.
    /// </summary>
    public class G32FinancialReportingBuilder : IG32FinancialReportingBuilder
    {
        private readonly G32FinancialReportingSecurityDAO _g32FinancialReportingSecurityDao = new G32FinancialReportingSecurityDAO();

        public G32AndFinancialReportingSecurityDetail Build(string cusip9)
        {
            var detail = new G32AndFinancialReportingSecurityDetail();
            if (G32FinancialReportingSecurityDAO.IsCusipRemarketingNCIC(cusip9))
            {
                detail.G32SecurityDetail = G32FinancialReportingSecurityDAO.GetG32InformationForCusip9RemarketingNCIC(cusip9);
                detail.G32DeclarationFlag = G32FinancialReportingSecurityDAO.GetG32DeclarationFlagForRemarketingNCICByCusip9(cusip9);
            }
            else
            {
                detail.G32SecurityDetail = G32FinancialReportingSecurityDAO.GetG32InformationForCusip9NewIssue(cusip9);
                detail.G32DeclarationFlag = G32FinancialReportingSecurityDAO.GetG32DeclarationFlagForNewIssueByCusip9(cusip9);
            }
            detail.FinancialReportingSecurityDetail = _g32FinancialReportingSecurityDao.GetFinancialReportingInformationForCusip9NewIssue(cusip9);
            return detail;
        }
    }
}
