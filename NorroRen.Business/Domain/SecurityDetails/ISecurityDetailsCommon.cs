/*
 * Gathers per-cusip security data: the security, related securities, rate reset availability and
 * rates, and issuer homepages with their qtip and URL text. It also covers submission contacts,
 * documents, submissions, G32 and financial reporting detail, continuing disclosure files, ARS
 * order information and recent AFD data. Several members share signatures with other interfaces,
 * such as IIssuerHomePageProcessor.GetIssuerHomepagesByC9 and
 * IContinuingDisclosureDataFileDTOBuilder.GetMostRecentCDForAFD.
 */
using NorroRen.Business.DataAccess.DTO;
using NorroRen.BusinessModel.Model;
using SecurityMaster.Contracts.Kbs;
using System.Collections.Generic;

namespace NorroRen.Business.Domain.SecurityDetails
{
    public interface ISecurityDetailsCommon
    {
        string ErrorMessage { get; set; }
        /// <summary>
        /// This method and BuildG32FinancialReporting both return
        /// G32AndFinancialReportingSecurityDetail for a cusip string.
        /// </summary>
        G32AndFinancialReportingSecurityDetail GetFrSubmissions(string cusip);
        bool AddSecurityAlert(string cusip9);
        Security GetSecurityByCusip9(string cusip9);
        List<RelatedSecurity> GetRelatedSecurities(string cusip);
        ArsVrdoArdAvailability GetHasArsHasVrdoHasArd(string securityId);
        List<RateReset> GetRateResetsByCusipAndResetTypeIndicator(string cusip9, List<string> securityIds,
            string indicator);
        List<IHomeIssuer> GetIssuerHomepagesByC9(string cusip9);
        string GetQtipForHomeIssuers(List<IHomeIssuer> homeIssuers);
        string GetUrlForHomeIssuer(List<IHomeIssuer> homeIssuers);
        List<SubmissionContact> GetSubmissionContacts(string transactionId);
        ImportantDocuments GetSecurityDocuments(string cusip9);
        Submission GetSubmission(string submissionId);
        G32AndFinancialReportingSecurityDetail BuildG32FinancialReporting(string cusip9);
        List<ContinuingDisclosureSubmissionFileDTO> GetCdSubmissionFileDtOsByCusip(string cusip9);
        List<ContinuingDisclosureSubTypeFilesDTO> GetCdSubTypesFilesFromSubmissionFiles(List<ContinuingDisclosureSubmissionFileDTO> files);
        /// <summary>
        /// The excludeArchive flag travels with the document list into the built SubmissionFile
        /// list.
        /// </summary>
        List<SubmissionFile> BuildSubmissionFileListFromDocumentList(List<Document> documents, bool excludeArchive);

        List<ArsOrderInformation> GetArsOrderInformationList(string cusip9);

        RecentAFDData GetMostRecentCDForAFD(string cusip9);

        /// <summary>
        /// urlCount is an out parameter, so the count comes back beside the returned qtip string.
        /// </summary>
        string GetQtipForIssuerUrls(string cusip9, out int urlCount);
    }
}
