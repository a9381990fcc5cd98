/*
 * Gives link text and URLs for a pre-sale catalog row, checking at most once per formatter whether
 * a full-size image exists for the catalog's document.
 */
using NorroRen.BusinessModel.Model.PreSale;

namespace NorroRen.Business.Domain.Formatter
{
    public class PreSaleCatalogFormatter
    {
        private readonly PreSaleCatalog _catalog;
        private string _psLinkText;
        private bool? _imageExists;

        public PreSaleCatalogFormatter(PreSaleCatalog catalog)
        {
            _catalog = catalog;
        }

        public string PSLinkText
        {
            get
            {
                // The result is cached after the first read, so the image lookup and the "Preview"
                // decision happen only once per formatter.
                if (_psLinkText == null)
                {
                    SetImageExists();
                    _psLinkText = _catalog.DocumentId != null && _imageExists.Value ? "Preview" : string.Empty;
                }

                return _psLinkText;
            }
        }

        private void SetImageExists()
        {
            if (!_imageExists.HasValue)
            {
                // Builds a PreSaleSubmissionImage, which queries the submission files, only when
                // DocumentId is set. Without a DocumentId the flag is false and no query runs.
                _imageExists = _catalog.DocumentId != null ? new PreSaleSubmissionImage(_catalog.DocumentId, _catalog.TransactionId).ImageExists("_F") : false;
            }
        }

        public string PSLinkUrl
        {
            get
            {
                // Shares the cached flag with PSLinkText, so the link text and the URL are either
                // both filled or both empty.
                SetImageExists();
                if (_imageExists.Value)
                {
                    return string.Format(NavigationPathMap.PreSaleDocumentLink, _catalog.DocumentId, _catalog.TransactionId, "PS");
                }

                return string.Empty;
            }
        }

        public string PreSaleIssueUrl
        {
            get
            {
                string submissionId = _catalog.SubmissionId;
                return string.Format(NavigationPathMap.PreSaleDetailsPage, submissionId);
            }
        }
    }
}
