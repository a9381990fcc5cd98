/*
 * Builds URL and page-path format strings for the site's file handlers, image handlers, preview
 * pages and detail views, so callers fill the numbered placeholders with string.Format. Handler
 * URLs are recomputed on every property access from the configured site URL, through
 * GetVirtualRootPath or by appending to the raw setting. Page paths are fixed strings, most of
 * them app-relative with a leading "~/". A few properties rewrite those fixed paths so the caller
 * also supplies the root as the first argument.
 */
namespace NorroRen.Business.Domain
{
    using System.Diagnostics.CodeAnalysis;

    using Emma.Config;

    public static class NavigationPathMap
    {
        /// <summary>
        /// Kept without the leading "~" so ContinuingDisclosureDetails can prefix it into an
        /// app-relative path.
        /// </summary>
        private const string ContinuingDisclosureDetailsBasePath = "/MarketActivity/ContinuingDisclosureDetails/{0}";

        public static IFeatureSetSwitch FeatureSwitch = new FeatureSetSwitch();

        /// <summary>
        /// Each handler property below starts from GetVirtualRootPath(), so the result is the
        /// configured site path plus the handler path, for example
        /// "/app/FileHandler.ashx?fileId={0}", with placeholders still unfilled.
        /// </summary>
        public static string FileUrl
        {
            get { return GetVirtualRootPath() + "{0}"; }
        }

        public static string DpFileUrl
        {
            get { return GetVirtualRootPath() + "{0}"; }
        }

        public static string IssueDocumentRollupUrl
        {
            get { return GetVirtualRootPath() + "FileHandler.ashx?issueId={0}"; }
        }

        public static string CusipDocumentRollupUrl
        {
            get { return GetVirtualRootPath() + "FileHandler.ashx?cusip={0}&documenttype={1}"; }
        }

        public static string CusipDocumentRollupUrlElf
        {
            get { return GetVirtualRootPath() + "FileHandler.ashx?cusip={0}"; }
        }
        
        /// <summary>
        /// Uses the injected configuration when one is passed and falls back to the shared
        /// Configuration.Instance, so tests can supply their own settings. Unlike the properties
        /// above, it keeps the full configured URL, scheme and host included, and always inserts
        /// "/" before the handler name.
        /// </summary>
        public static string TemporaryFileUrl(IConfiguration config = null)
        {
            config = config ?? Configuration.Instance;
            return config.Properties["NorroRenUrl", true] + "/FileHandler.ashx?temp={0}";
        }

        public static string FileUrlByFileId
        {
            get { return GetVirtualRootPath() + "FileHandler.ashx?fileId={0}"; }
        }

        /// <summary>
        /// Returns an absolute URL built from the full configured site URL rather than only its
        /// path, and always reads Configuration.Instance.
        /// </summary>
        public static string DpFileUrlByFileId
        {
            get { return Configuration.Instance.Properties["NorroRenUrl", true] + "/FileHandler.ashx?fileId={0}"; }
        }

        public static string OSDocumentImage
        {
            get { return GetVirtualRootPath() + "ImageHandler.ashx?documentId={0}&transactionId={1}&imageType={2}"; }
        }

        public static string PreSaleDocumentImage
        {
            get { return GetVirtualRootPath() + "ImageHandler.ashx?documentId={0}&transactionId={1}&imageType={2}&submissionType={3}"; }
        }

        public static string PreSaleFileImage
        {
            get { return GetVirtualRootPath() + "ImageHandler.ashx?documentId={0}&transactionId={1}&fileId={2}&imageType={3}&submissionType={4}"; }
        }

        public static string FileImage
        {
            get { return GetVirtualRootPath() + "ImageHandler.ashx?documentId={0}&transactionId={1}&fileId={2}&imageType={3}"; }
        }

        public static string FileImageByFileId
        {
            get { return GetVirtualRootPath() + "ImageHandler.ashx?fileId={0}&imageType={1}"; }
        }

        public static string FilePreviewLink
        {
            get { return GetVirtualRootPath() + "ImageHandler.ashx?documentId={0}&fileId={1}&transactionId={2}&imageType={3}"; }
        }

        public static string FullDocumentPreviewLink
        {
            get { return GetVirtualRootPath() + "OSPreview/OSPreview.aspx?documentId={0}&transactionId={1}"; }
        }

        public static string FullFilePreviewLink
        {
            get { return GetVirtualRootPath() + "OSPreview/OSPreview.aspx?documentId={0}&transactionId={1}&fileId={2}"; }
        }

        /// <summary>
        /// The fields from here on are fixed at type initialization and do not read configuration;
        /// "~/" paths are app-relative and "../" paths are relative to the calling page.
        /// </summary>
        public static readonly string ContinuingDisclosureDetailsLink = "../../MarketActivity/ContinuingDisclosureDetails/{0}";

        public static readonly string PreSaleDetailsPage = "~/PreSaleView/PreSaleSubmissionDetails.aspx?id={0}";

        public static readonly string IssueARPage = "~/IssueView/IssueDetailsARD.aspx?id={0}";

        public static readonly string MigratedOSLink = "~/OSPreview/OSPreview.aspx?documentId={0}&transactionId={1}";

        public static readonly string OSDocumentLink = "~/OSPreview/OSPreview.aspx?documentId={0}&transactionId={1}";

        public static readonly string OSDocumentLinkByFileId = "~/OSPreview/OSPreview.aspx?fileId={0}";

        public static readonly string PreSaleDocumentLink = "~/PreSalePreview/PreSalePreview.aspx?documentId={0}&transactionId={1}";

        public static readonly string Plan529OrMFSDetailsPage = "~/IssueView/Plan529OrMFSDetails.aspx?id={0}&issueType={1}";

        public static readonly string Plan529StatePage = "~/IssuerView/Plan529StateDetails.aspx?state={0}";

        public static readonly string IssuerPage = "~/IssuerView/IssuerDetails.aspx?cusip={0}";

        public static readonly string SecurityPage = "~/Security/Details/{0}";

        public static readonly string SearchPage = "~/Search/Search.aspx";

        public static readonly string Plan529DetailsPage = "../IssueView/Plan529OrMFSDetails.aspx?id={0}&issueType={1}";

        public static readonly string Plan529MapPage = "~/Search/Plan529.aspx";

        public static readonly string ManageCusipAlertsPage =
            "~/MarketActivity/ManageAlerts.aspx?cusip={0}";

        public static readonly string ManageAlertsPage = "~/MarketActivity/ManageAlerts.aspx";

        public static readonly string FinancialReportingDetails = "~/FinancialReportingView/FinancialReportingDetail.aspx?submissionId={0}";

        public static readonly string HomePage = "~/Default.aspx";

        public static readonly string newIssueImageUrl = "~/images/newissue.gif";

        public static readonly string IssuerHomePage =
            "~/IssuerHomePage/Issuer?id={0}&type={1}";

        public static readonly string IssuerStatePage =
            "~/IssuerHomePage/State?State={0}";

        public static readonly string IssuerMultiHomePageByIssueId =
            "~/IssuerHomePage/MultiHomepages?id={0}";
        public static readonly string IssuerMultiHomePageByCusip6 =
            "~/IssuerHomePage/HomepagesForC6?cusip6={0}";

        public static readonly string SecurityDefaultTab = "~/Security/Details/{0}";

        /// <summary>
        /// Static field initializers run in textual order, so SecurityDefaultTab must stay declared
        /// above this field; if it followed, it would still be null here and the result would be
        /// only "?tab=tabTradeActivity". The same applies to IssueViewDefault and the two issue
        /// tabs.
        /// </summary>
        public static readonly string SecurityTradeActivityTab =
            SecurityDefaultTab + "?tab=tabTradeActivity";

        public static readonly string SecurityImportantDoctsTab =
            SecurityDefaultTab + "?tab=tabDisclosureDocuments";

        public static readonly string IssueViewDefault = "~/IssueView/Details/{0}";

        public static readonly string IssueOfficialStatementTab =
            IssueViewDefault + "?tab=tabOfficialStatement";

        public static readonly string IssueTradeActivityTab =
            IssueViewDefault + "?tab=tabTradeActivity";

        public static readonly string RecentARView = "~/MarketActivity/RecentAR";

        public static readonly string RecentCD = "~/MarketActivity/RecentCD";

        public static readonly string RecentPS = "~/MarketActivity/RecentPS";

        public static readonly string RecentVRDO = "~/MarketActivity/RecentVRDO";

        /// <summary>
        /// Gives "~/MarketActivity/ContinuingDisclosureDetails/{0}", the app-relative form of the
        /// shared base path.
        /// </summary>
        public static string ContinuingDisclosureDetails
        {
            get
            {
                return "~" + ContinuingDisclosureDetailsBasePath;
            }
        }

        public static string IssuePage
        {
            get
            {
                return IssueViewDefault ?? "";
            }
        }

        public static string IssuerHomepageByCusip6
        {
            get
            {
                return IssuerMultiHomePageByCusip6;
            }
        }

        /// <summary>
        /// Turns "~/IssuerHomePage/MultiHomepages?id={0}" into
        /// "{0}IssuerHomePage/MultiHomepages?id={1}", so the caller passes a root ending in "/"
        /// followed by the issue id. The id placeholder must be renumbered first; done the other
        /// way round, the "{0}" just inserted for the root would also become "{1}".
        /// </summary>
        public static string IssuerNavigationPage
        {
            get { return IssuerMultiHomePageByIssueId.Replace("{0}", "{1}").Replace("~/", "{0}"); }
        }

        /// <summary>
        /// Gives "{0}/IssueView/Details/{1}"; only "~" is replaced here, so the slash stays and the
        /// root argument must not end with "/". The same renumbering order as above applies.
        /// </summary>
        public static string IssuePageSearch
        {
            get
            {
                return IssueViewDefault.Replace("{0}", "{1}").Replace("~", "{0}");
            }
        }

        /// <summary>
        /// Reads the site URL, or the Dataport redirect URL when isDataport is true, parses it as
        /// an absolute Uri and keeps only its path with a trailing slash. A value whose path is
        /// "/app" yields "/app/", and one with no path yields "/". A value that is not an absolute
        /// URI makes the Uri constructor throw, and that exception reaches every property that
        /// calls this method.
        /// </summary>
        public static string GetVirtualRootPath(bool isDataport = false)
        {
            var key = isDataport ? "DataportUrlRedirect" : "NorroRenUrl";
            var url = Configuration.Instance.Properties[key, true];
            var uri = new System.Uri(url);
            var localPath = uri.AbsolutePath;
            if (!localPath.EndsWith("/"))
            {
                localPath += "/";
            }

            return localPath;
        }
    }
}
