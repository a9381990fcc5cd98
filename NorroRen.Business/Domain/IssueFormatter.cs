/*
 * Wraps one Issue and exposes display text and links for it: preview text and URLs for its primary
 * document, issue page URLs chosen by submission state and issue type, a dated-date string and a
 * CUSIP series. Whether the primary document image exists is checked through OSSubmissionImage at
 * most once per formatter. The result is cached in _imageExists, which every document-related
 * property shares, and the link text is cached the same way. Absolute URLs append a relative path
 * to the configured NorroRenUrl base, normalized by PrepUrlBase.
 */
using System;
using Emma.Config;

using NorroRen.BusinessModel.Model;

namespace NorroRen.Business.Domain
{
    public class IssueFormatter
    {
        private readonly Issue _issue;
        /// <summary>
        /// Shared by OSLinkText and Plan529OSLinkText. Null means not yet computed, so an empty
        /// result is cached too and never recomputed.
        /// </summary>
        private string _osLinkText;
        /// <summary>
        /// Null until first checked, and false whenever the issue has no primary document.
        /// </summary>
        private bool? _imageExists;
       
        
        public IssueFormatter(Issue issue)
        {
            _issue = issue;
        }

        public string OSLinkText
        {
            get
            {
                if (_osLinkText == null)
                {
                    SetImageExists();
                    // The Preview text appears only when a primary document exists and its image
                    // was found; otherwise the cached text is empty.
                    _osLinkText = (_issue.PrimaryDocument != null && _imageExists == true) ? "Preview" : string.Empty;
                }
                return _osLinkText;
            }
        }
        
        private void SetImageExists()
        {
            if (!_imageExists.HasValue) //Cache the value since it's used multiple times
            {
                _imageExists = _issue.PrimaryDocument != null && new OSSubmissionImage(_issue.PrimaryDocument.DocumentId, _issue.PrimaryDocument.TransactionId).ImageExists("_F");
            }
        }
        
        /// <summary>
        /// An issue without a primary document yields an empty string, because the cached check is
        /// then false. The link format receives the document id first and the transaction id
        /// second.
        /// </summary>
        public string OSLinkUrl
        {
            get
            {
                SetImageExists();
                
                if (_imageExists.Value)
                {
                    return String.Format(NorroRen.Business.Domain.NavigationPathMap.OSDocumentLink,
                        _issue.PrimaryDocument.DocumentId, _issue.PrimaryDocument.TransactionId);
                }
                return string.Empty;
            }
        }
        /// <summary>
        /// Uses the same cached check as OSLinkUrl, but returns an absolute OS preview URL under
        /// the configured base.
        /// </summary>
        public string DpOSLinkUrl
        {
            get
            {
                SetImageExists();
                
                if (_imageExists.Value)
                {
                    var urlBase = PrepUrlBase(Configuration.Instance.Properties["NorroRenUrl", true]);
                    var suffix = String.Format("OSPreview/OSPreview.aspx?documentId={0}&transactionId={1}",
                        _issue.PrimaryDocument.DocumentId, _issue.PrimaryDocument.TransactionId);
                    return urlBase + suffix;
                }
                
                return string.Empty;
            }
        }

        public string IssueUrl
        {
            get
            {
                // Submitted issues are addressed by IssueId and unsubmitted ones by IssueHashId;
                // the same choice recurs in the other issue URL properties.
                var fullId = _issue.IsSubmitted ? _issue.IssueId : _issue.IssueHashId;
                return String.Format(NorroRen.Business.Domain.NavigationPathMap.IssuePage, fullId);
            }
        }

        public string DisplayDatedDate {  get
        {
            return _issue.DatedDate != null ?_issue.DatedDate.Value.ToString("MM/dd/yyyy"): string.Empty;
        }}

        public string Plan529OSLinkText
        {
            get
            {
                if (_osLinkText == null)
                {
                    if (!_imageExists.HasValue) //Cache the value since it's used multiple times
                    {
                        _imageExists = _issue.PrimaryDocument != null &&
                                       new OSSubmissionImage(_issue.PrimaryDocument.DocumentId,
                                                             _issue.PrimaryDocument.TransactionId).ImageExists("_F");
                    }
                    _osLinkText = (_issue.PrimaryDocument != null && _imageExists == true) ? "Preview" : string.Empty;

                }
                return _osLinkText;
            }
        }

        public string Plan529OSLinkUrl
        {
            get
            {
                if(!_imageExists.HasValue) //Cache the value since it's used multiple times
                {
                    _imageExists = _issue.PrimaryDocument != null && new OSSubmissionImage(_issue.PrimaryDocument.DocumentId, _issue.PrimaryDocument.TransactionId).ImageExists("_F");
                }
                
                if (_imageExists.Value)
                {
                    return String.Format(NorroRen.Business.Domain.NavigationPathMap.MigratedOSLink,
                        _issue.PrimaryDocument.DocumentId, _issue.PrimaryDocument.TransactionId);
                }

                return string.Empty;
            }
        }

        /// <summary>
        /// NEWISSUE, REFUNDED, REMARKETING and any unlisted type go to the issue page. OTHERMFS,
        /// 529 and ABLE go to the plan or MFS details page, with the type passed as its second
        /// argument.
        /// </summary>
        public string IssueURLBasedOnIssueType
        {
            get
            {
                var fullId = _issue.IsSubmitted ? _issue.IssueId : _issue.IssueHashId;
                switch (_issue.IssueType)
                {
                    case "NEWISSUE":
                    case "REFUNDED":
                    case "REMARKETING":
                        return String.Format(NavigationPathMap.IssuePage, fullId);
                    case "OTHERMFS":
                        return String.Format(NavigationPathMap.Plan529OrMFSDetailsPage, fullId, "OTHERMFS");
                    case "529":
                        return String.Format(NavigationPathMap.Plan529OrMFSDetailsPage, fullId, "529");
                    case "ABLE":
                        return String.Format(NavigationPathMap.Plan529OrMFSDetailsPage, fullId, "ABLE");
                }
                return String.Format(NavigationPathMap.IssuePage, fullId);
            }
        }

        public string IssueARUrl
        {
            get
            {
                var fullId = _issue.IsSubmitted ? _issue.IssueId : _issue.IssueHashId;
                return String.Format(NavigationPathMap.IssueARPage,fullId);
            }
        }
        public string DpIssueARUrl
        {
            get
            {
                var urlBase = PrepUrlBase(Configuration.Instance.Properties["NorroRenUrl", true]);
                var fullId = _issue.IsSubmitted ? _issue.IssueId : _issue.IssueHashId;
                var suffix = String.Format("IssueView/IssueDetailsARD.aspx?id={0}",fullId); 
                return urlBase + suffix;
            }
        }

        public string CusipSeries
        {
            get
            {
                // OTHERMFS issues and issues without a securities list get an empty CUSIP series.
                if (_issue.SubmitterSecurities != null && _issue.IssueType != "OTHERMFS")
                {
                    return SecurityFormatter.GetFormattedCusipSeriesStringFromList(_issue.SubmitterSecurities);
                }
                else
                {
                    return string.Empty;
                }
            }
        }

        /// <summary>
        /// Appends a trailing slash only when one is missing, so 'base' becomes 'base/' and 'base/'
        /// is unchanged. A null url throws.
        /// </summary>
        public static string PrepUrlBase(string url)
        {
            if (!url.EndsWith(@"/"))
            {
                url = url + @"/";
            }
            return url;
        }
    }
}
