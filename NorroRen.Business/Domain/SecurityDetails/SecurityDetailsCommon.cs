/*
 * Gathers the details shown for a security by passing a CUSIP to injected DAOs, web services and
 * builders, and builds the HTML snippets for issuer homepages and issuer websites. Most methods
 * simply forward to one collaborator. The parameterless constructor creates the concrete
 * collaborators and hands them to the injecting constructor. AddSecurityAlert has the only real
 * logic: it reads the account, fetches the user's existing alerts and alert limit from
 * _myEmmaDataWs, and applies either the grouped-domain rule or the plain limit rule. It reports a
 * rejection by returning false and setting ErrorMessage.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using Emma.Config;
using NorroRen.Business.DataAccess.DAO;
using NorroRen.Business.DataAccess.DTO;
using NorroRen.Business.DataAccess.WS;
using NorroRen.Business.Domain.RegulatoryEvent;
using NorroRen.BusinessModel.Model;
using NorroRen.BusinessModel.Model.Alerts;
using NorroRen.BusinessModel.Validation;
using GatewayContracts.EmmaAccountWS.Model;
using SecurityMaster.Contracts.Kbs;
using StackExchange.Profiling;

namespace NorroRen.Business.Domain.SecurityDetails
{
    public class SecurityDetailsCommon : ISecurityDetailsCommon
    {
        /// <summary>
        /// When the limit's Reason equals this value, AddSecurityAlert counts grouped CUSIPs as one
        /// block instead of counting only distinct registered CUSIPs.
        /// </summary>
        private const string GROUPED_DOMAIN_REASON = "GROUPED DOMAIN";

        private readonly ICurrentMyEmmaAccount _emmaAccount;
        private readonly IMyEmmaDataWS _myEmmaDataWs;
        private readonly ISecurityDAO _securityDao;
        private readonly IEmmaKbsWS _emmaKbsWs;
        private readonly IRateResetDao _resetDao;
        private readonly IIssuerHomePageProcessor _issuerHomePageProcessor;
        private readonly IDocumentBuilder _documentBuilder;
        private readonly ISubmissionDAO _submissionDao;
        private readonly IG32FinancialReportingBuilder _financialReportingBuilder;
        private IContinuingDisclosureDataFileDTOBuilder _cdFileBuilder;
        private readonly IFeatureSetSwitch _featureSwitch;
        private readonly IDsaSearchPpDao _dsaSearchPpDao;

        //Constructor for unit testing.
        public SecurityDetailsCommon(ICurrentMyEmmaAccount emmaAccount, IMyEmmaDataWS myEmmaDataWs, ISecurityDAO securityDao,
            IRateResetDao resetDao, IEmmaKbsWS emmaKbsWs, IIssuerHomePageProcessor issuerHomePageProcessor,
            IDocumentBuilder documentBuilder, ISubmissionDAO submissionDao, IG32FinancialReportingBuilder financialReportingBuilder,
            IContinuingDisclosureDataFileDTOBuilder cdFileBuilder, IDsaSearchPpDao dsaSearchPpDao, IFeatureSetSwitch featureSwitch)
        {
            _emmaAccount = emmaAccount;
            _myEmmaDataWs = myEmmaDataWs;
            _securityDao = securityDao;
            _resetDao = resetDao;
            _emmaKbsWs = emmaKbsWs;
            _issuerHomePageProcessor = issuerHomePageProcessor;
            _documentBuilder = documentBuilder;
            _submissionDao = submissionDao;
            _financialReportingBuilder = financialReportingBuilder;
            _cdFileBuilder = cdFileBuilder;
            _dsaSearchPpDao = dsaSearchPpDao;
            _featureSwitch = featureSwitch;
        }

        /// <summary>
        /// This constructor is only meant to be used by BasePage (or classes that derive from it)
        /// because all of the collaborators used by these objects are cookie based and there needs
        /// to be an active HttpContext to resolve them.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
        public SecurityDetailsCommon() : this(new CurrentMyEmmaAccount(), new MyEmmaDataWS(), new SecurityDAO(),
            new RateResetDAO(), new EmmaKbsWS(), new IssuerHomePageProcessor(), new DocumentBuilder(), new SubmissionDAO(),
            new G32FinancialReportingBuilder(), new ContinuingDisclosureDataFileDTOBuilder(), new DsaSearchPpDao(),
            new FeatureSetSwitch())
        {
        }

        /// <summary>
        /// Only AddSecurityAlert writes this, and only when it returns false. A success leaves any
        /// earlier message in place, so read it only after a false result.
        /// </summary>
        public string ErrorMessage { get; set; }

        /// <summary>
        /// Builds its own G32FinancialReportingBuilder on each call, so swapping the injected
        /// _financialReportingBuilder in tests changes BuildG32FinancialReporting but not this
        /// method.
        /// </summary>
        public G32AndFinancialReportingSecurityDetail GetFrSubmissions(string cusip)
        {
            return new G32FinancialReportingBuilder().Build(cusip);
        }

        public bool AddSecurityAlert(string cusip9)
        {
            EmmaAccount account = _emmaAccount.EmmaAccount;
            // Without an account id there is nothing to look up alerts or limits for, so the
            // method stops before any web-service call.
            if (account == null || string.IsNullOrEmpty(account.AccountId))
            {
                ErrorMessage = "Error: no MyEMMMA account";
                return false;
            }

            // get alerts from web service
            List<AlertRegistration> alerts = _myEmmaDataWs.GetCusipAlerts(account.AccountId);

            // get the maximum security count the user can have
            CusipAlertLimit userCusipAlertLimit = _myEmmaDataWs.GetUserCusipAlertLimit(account.AccountId);

            // With a null limit, or a limit of -1 or less, both checks below are skipped and the
            // CUSIP is added if it is not already registered. A limit of 0 is enforced, so every
            // new CUSIP is rejected.
            if (userCusipAlertLimit != null && userCusipAlertLimit.CusipLimit > -1) //greater than -1 means the limit will be enforced
            {
                int cusipLimit = userCusipAlertLimit.CusipLimit;

                //handle grouped domains scenario
                if (userCusipAlertLimit.Reason == GROUPED_DOMAIN_REASON)
                {
                    // The value compared below counts the grouped CUSIPs plus each distinct
                    // registered CUSIP outside the group. For example, 5 grouped and 3 registered
                    // outside the group gives 3 outside and 8 in total.
                    var outsideOfGroupedCusipCount = alerts.Select(a => a.Cusip9).Distinct().Count(c => !userCusipAlertLimit.GroupedCusips.Contains(c));
                    // A CUSIP that is already in the group bypasses the limit entirely, because
                    // adding it does not grow the total.
                    var groupedAlertContainsCusip = userCusipAlertLimit.GroupedCusips.Contains(cusip9);
                    var outsideOfGroupedCusipCountIncludingCusip = outsideOfGroupedCusipCount + userCusipAlertLimit.GroupedCusips.Count;

                    //check if the alert is not already a part of the grouped alert, then check if it exceeds the limit
                    if (!groupedAlertContainsCusip && outsideOfGroupedCusipCountIncludingCusip >= cusipLimit)
                    {
                        ErrorMessage =
                                "You have exceeded your limit for alerts on securities. To add this security, please select \"Edit Alerts\" and manage your alerts.";
                       return false;
                    }
                    
                }
                else 
                {
                    //Normal users or advisors
                    string msg = CheckCusipExistsOrExceededMsg(alerts, cusip9, cusipLimit);

                    if (msg != "")
                    {
                        // set invalidCusipMaxCount exceed/cusipexists
                        ErrorMessage = msg;
                        return false;
                    }    
                }

                
            }

            // cusip isn't in alerts so add it
            if (alerts.All(a => a.Cusip9 != cusip9))
            {

                // Turns on every document and trade alert type except CDBLDocAlertFlag, stamps the
                // subscription with local time, and files it under the individual-CUSIP group
                // instead of a named group.
                AlertRegistration alert = new AlertRegistration()
                {
                    UserAccountId = account.AccountId,
                    Cusip9 = cusip9,
					PMDocAlertFlag = true,
					CDEventDocAlertFlag = true,
					CDFinancialDocAlertFlag = true,
					CDABSDocAlertFlag = true,
					CDBLDocAlertFlag = false,
					TradeAlertFlag = true,
					ShortDocAlertFlag = true,
                    SubscribeDate = DateTime.Now,
                    GroupName = AlertRegistration.GROUPNAMEFORINDIVIDUALCUSIP,
                    GroupId = AlertRegistration.GROUPIDFORINDIVIDUALCUSIP
                };


                _myEmmaDataWs.AddCusipAlertWithSubtype(alert);
            }

            return true;
        }

        public Security GetSecurityByCusip9(string cusip9)
        {
            // The DSA fields are filled in only when the security exists; a null security is
            // returned unchanged without a DSA lookup.
            Security security = _securityDao.GetSecurity(cusip9);
            if (security != null)
            {
                DsaIssueInfo dsaIssueInfo = _dsaSearchPpDao.GetDsaDescForSecurity(cusip9);
                security.DsaIssueDesc = dsaIssueInfo.IssueDesc;
                security.DsaSecondaryIssueDesc = dsaIssueInfo.SecondaryIssueDesc;
                security.DsaIssueType = dsaIssueInfo.IssueType;
                security.DsaState = dsaIssueInfo.State;
                security.CompletelyCalledDate = dsaIssueInfo.CompletelyCalledDate;
            }
            return security;
        }

        public List<RelatedSecurity> GetRelatedSecurities(string cusip)
        {
            return _emmaKbsWs.GetRelatedCusips(cusip).ToList();
        }

        public ArsVrdoArdAvailability GetHasArsHasVrdoHasArd(string securityId)
        {
            return _securityDao.GetHasArsHasVrdoHasArd(securityId);
        }

        public List<RateReset> GetRateResetsByCusipAndResetTypeIndicator(string cusip9, List<string> securityIds, string indicator)
        {
            return _resetDao.GetRateResetsByCusipAndResetTypeIndicator(cusip9, securityIds, indicator);
        }

        public List<ArsOrderInformation> GetArsOrderInformationList(string cusip9)
        {
            var arsOrderInfo = _resetDao.GetArsOrderInfo(cusip9);
            // Flattens the grouped order lists into one list, in the order the grouping enumerates
            // them.
            return arsOrderInfo.SelectMany(x => x.Value).ToList();
        }


        public List<IHomeIssuer> GetIssuerHomepagesByC9(string cusip9)
        {
            return _issuerHomePageProcessor.GetIssuerHomepagesByC9(cusip9);
        }

        /// <summary>
        /// With no issuers, returns plain text. With exactly one, returns only the heading span,
        /// because the single link comes from GetUrlForHomeIssuer. With more than one, appends one
        /// encoded anchor per issuer; two issuers give the span followed by two anchors.
        /// </summary>
        public string GetQtipForHomeIssuers(List<IHomeIssuer> homeIssuers)
        {
            var iHomUrl = string.Empty;

            if (homeIssuers == null || homeIssuers.Count == 0)
            {
                iHomUrl = "No issuer homepage available";
            }
            else
            {
                iHomUrl = "<span class='pb-2 d-block'>View Issuer Homepage</span>";
                if (homeIssuers.Count > 1 )
                {
                    foreach (var homeIssuer in homeIssuers)
                    {
                        string href = Configuration.Instance.Properties["NorroRenUrl", false]
                                      + "/IssuerHomePage/Issuer?id=" + homeIssuer.IHomeIssuerId + "&type=" + homeIssuer.IdType;
                        iHomUrl = iHomUrl + "<a class='ihpLink' href=\"" + HttpUtility.HtmlAttributeEncode(href)
                                  + "\">" + HttpUtility.HtmlEncode(homeIssuer.IssuerName) + "</a>";
                    }
                }
            }
            return iHomUrl;
        }

        public string GetUrlForHomeIssuer(List<IHomeIssuer> homeIssuers)
        {
            // Returns "#" unless there is exactly one issuer, matching GetQtipForHomeIssuers,
            // which lists the links itself when there are several.
            var iHomUrl = "#";

            if (homeIssuers != null && homeIssuers.Count == 1)
            {
                // The base address comes from the "NorroRenUrl" configuration property. The id and
                // type are appended without encoding.
                iHomUrl = Configuration.Instance.Properties["NorroRenUrl", false] + "/IssuerHomePage/Issuer?id=" + homeIssuers[0].IHomeIssuerId + "&type=" + homeIssuers[0].IdType;
            }

            return iHomUrl;
        }

        public List<SubmissionContact> GetSubmissionContacts(string transactionId)
        {
            // Unlike the other data access here, this DAO is created on each call rather than
            // injected.
            var submissionContactDao = new SubmissionContactDAO();
            return submissionContactDao.GetSubmissionContacts(transactionId);
        }

        public Submission GetSubmission(string submissionId)
        {
            return _submissionDao.GetSubmissionBySubmissionId(submissionId);
        }

        /// <summary>
        /// Based on C2-2094, limiting the number of cusip alerts when exceeding a given limit, should result a descriptive error message
        /// </summary>
        /// <param name="alerts"></param>
        /// <param name="cusip9"></param>
        /// <param name="maxCusipCount"></param>
        /// <returns></returns>
        private string CheckCusipExistsOrExceededMsg(IList<AlertRegistration> alerts, string cusip9, int maxCusipCount)
        {
            // Counts each CUSIP once even if it has several registrations, so alerts for A, A and
            // B count as 2. With a limit of 2, adding C is rejected.
            int cusipCount = alerts.Select(a => a.Cusip9).Distinct().Count();

            // The duplicate check runs before the limit check, so a CUSIP that is already
            // registered gets the "already signed up" message even when the limit has also been
            // reached.
            if (alerts.ToList().Exists((a) => a.Cusip9 == cusip9))
            {
                return string.Format("You are already signed up for alerts on CUSIP {0}", cusip9);
            }
            else if (cusipCount >= maxCusipCount)
            {
                return "You have exceeded your limit for alerts on securities. To add this security, please select \"Edit Alerts\" and manage your alerts.";
            }

            return "";
        }
        public List<ContinuingDisclosureSubmissionFileDTO> GetCdSubmissionFileDtOsByCusip(string cusip9)
        {
            return _cdFileBuilder.GetCDSubmissionFileDTOsByCusip(cusip9);
        }
        /// <summary>
        /// Retrieve the recent Continuing Disclosure data based on the given cusip9
        /// </summary>
        /// <param name="cusip9">
        /// 9 Digit Cusip value
        /// </param>
        /// <returns>
        /// The most recent CD for the given cusip9
        /// </returns>
        public RecentAFDData GetMostRecentCDForAFD(string cusip9)
        {
            return _cdFileBuilder.GetMostRecentCDForAFD(cusip9);
        }

        /// <summary>
        /// Returns a list of subtype/file pairs from a collection of files. 
        /// Only subtypes which belong to a group are output.
        /// </summary>
        /// <param name="files">List of files for one cusip9.</param>
        /// <returns>list of subtypes/file(s)</returns>
        public List<ContinuingDisclosureSubTypeFilesDTO> GetCdSubTypesFilesFromSubmissionFiles(List<ContinuingDisclosureSubmissionFileDTO> files)
        {
            return _cdFileBuilder.GetCdSubTypesFilesFromSubmissionFiles(files);
        }
        
        public List<SubmissionFile> BuildSubmissionFileListFromDocumentList(List<Document> documents, bool excludeArchive)
        {
            // Inactive documents are always left out; only the archive exclusion is left to the
            // caller.
            bool excludeInactive = true;
            return _documentBuilder.BuildSubmissionFileListFromDocumentList(documents, excludeArchive, excludeInactive);
        }

        public ImportantDocuments GetSecurityDocuments(string cusip9)
        {
            ImportantDocuments importantDocuments = null;

            // Wraps the document fetch in a named MiniProfiler step, so its timing appears
            // separately in profiler output.
            using (MiniProfiler.Current.Step("EMMA Security Details - GetSecurityDocuments"))
            {
                importantDocuments = _documentBuilder.GetAllDocumentsByCusip(cusip9);
            }

            return importantDocuments;
        }

        public G32AndFinancialReportingSecurityDetail BuildG32FinancialReporting(string cusip9)
        {
            return _financialReportingBuilder.Build(cusip9);
        }

        private List<IssuerUrl> GetIssuerUrlsByC9(string cusip9)
        {
            return _issuerHomePageProcessor.GetIssuerUrlsByCusip9(cusip9);
        }

        /// <summary>
        /// The result depends on urlCount. No CUSIP or no URLs gives an empty string. One URL gives
        /// the bare, unencoded URL rather than markup. Several URLs give one encoded anchor each,
        /// followed by &lt;br&gt;, using the display text or the URL when the text is blank.
        /// Callers check urlCount to tell which form they received.
        /// </summary>
        public string GetQtipForIssuerUrls(string cusip9, out int urlCount)
        {
            string iHomUrl = string.Empty;
            urlCount = 0;
            if (!string.IsNullOrEmpty(cusip9))
            {
                List<IssuerUrl> url = GetIssuerUrlsByC9(cusip9);
                urlCount = url.Count;
                if (urlCount <= 0)
                {
                    return iHomUrl;
                }

                if (urlCount > 1)
                {
                    foreach (var issuerUrl in url)
                    {
                        iHomUrl += string.Format("<a href=\"{0}\" target=\"_blank\" ga-name=\"DisclosureDocuments/IssuerWebsite\">{1}</a><br>",
                                                 HttpUtility.HtmlAttributeEncode(issuerUrl.Url),
                                                 HttpUtility.HtmlEncode(string.IsNullOrWhiteSpace(issuerUrl.DisplayText)
                                                     ? issuerUrl.Url
                                                     : issuerUrl.DisplayText));
                    }
                }
                else
                {
                    iHomUrl = url[0].Url;
                }
            }
            return iHomUrl;
        }
    }
}
