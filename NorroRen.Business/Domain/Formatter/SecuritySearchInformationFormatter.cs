/*
 * Builds issue and issuer links for a security search result. Results whose Source is 3 link to
 * the pre-sale details page by SubmissionId. Other results link into the site whose base URL is
 * the "NorroRenUrl" configuration property, using the issue id or the issue hash. PrepUrlBase is a
 * separate helper that normalises a single trailing slash.
 */
using NorroRen.Business.Utility;
using NorroRen.BusinessModel.Model;
using NorroRen.BusinessModel.Model.Search;
using Emma.Config;

namespace NorroRen.Business.Domain.Formatter
{
    public class SecuritySearchInformationFormatter
    {
        private readonly SecuritySearchInformation _searchInformation;

        public SecuritySearchInformationFormatter(SecuritySearchInformation searchInformation)
        {
            _searchInformation = searchInformation;
        }

        public string IssueUrl
        {
            get
            {
                string norroRenUrl;
                // Source 3 uses SubmissionId only. With no SubmissionId it returns empty rather
                // than trying the issue id or hash.
                if (_searchInformation.Source.HasValue && _searchInformation.Source == 3)
                {
                    if (!string.IsNullOrEmpty(_searchInformation.SubmissionId))
                    {
                        return string.Format(NavigationPathMap.PreSaleDetailsPage, _searchInformation.SubmissionId);
                    }
                }
                else
                {
                    norroRenUrl = Configuration.Instance.Properties["NorroRenUrl", true];

                    // IssueId wins over IssueHash here, and a hash is used only when
                    // CustomComparer.IsIssueHashId accepts it.
                    if (!string.IsNullOrEmpty(_searchInformation.IssueId))
                    {
                        return string.Format(NavigationPathMap.IssuePageSearch, norroRenUrl, _searchInformation.IssueId);
                    }

                    if (CustomComparer.IsIssueHashId(_searchInformation.IssueHash))
                    {
                        return string.Format(NavigationPathMap.IssuePageSearch, norroRenUrl, _searchInformation.IssueHash);
                    }
                }

                return string.Empty;
            }
        }

        public string IssuerUrl
        {
            get
            {
                var norroRenUrl = Configuration.Instance.Properties["NorroRenUrl", true];
                // Unlike in IssueUrl, the base URL here gets a trailing slash before formatting.
                norroRenUrl += "/";

                if (_searchInformation.Source.HasValue && _searchInformation.Source == 3)
                {
                    if (!string.IsNullOrEmpty(_searchInformation.SubmissionId))
                    {
                        return string.Format(NavigationPathMap.PreSaleDetailsPage, _searchInformation.SubmissionId);
                    }
                }
                else if (!string.IsNullOrEmpty(_searchInformation.IssueId) || !string.IsNullOrEmpty(_searchInformation.IssueHash))
                {
                    // Here the hash wins over IssueId. A hash that is only whitespace falls back
                    // to IssueId.
                    return string.Format(NavigationPathMap.IssuerNavigationPage, norroRenUrl,
                        !string.IsNullOrWhiteSpace(_searchInformation.IssueHash) ? _searchInformation.IssueHash : _searchInformation.IssueId);
                }

                return string.Empty;
            }
        }

        public static string PrepUrlBase(string url, bool removeLastSlash = true)
        {
            // With removeLastSlash true, one trailing slash is cut: "site/" becomes "site" and
            // "site//" becomes "site/". With false, a slash is added only when missing. A null url
            // throws at EndsWith.
            if (url.EndsWith("/") && removeLastSlash != false)
            {
                url = url.Substring(0, url.Length - 1);
            }
            else
            {
                if (!url.EndsWith("/") && !removeLastSlash)
                {
                    url = url + "/";
                }
            }

            return url;
        }
    }
}
