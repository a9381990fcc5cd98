/*
 * Produces display names and download URLs for a SubmissionFile. Most names depend on the Parent
 * document. For "CDD" documents they use the document's user description, and for other types the
 * label from DocumentFormatter. The name variants differ in which descriptions and dates they add.
 * DisplayName also depends on the submission type, passed to the constructor or taken from the
 * file, which selects the date fields and the layout.
 */
using System;
using System.IO;
using System.Text;
using NorroRen.BusinessModel.Model;

namespace NorroRen.Business.Domain.Formatter
{
    public class SubmissionFileFormatter
    {
        private readonly SubmissionFile _submissionFile;
        /// <summary>
        /// Not readonly, because DisplayName replaces an empty value with the file's own
        /// SubmissionType when read.
        /// </summary>
        private string _submissionType;

        public SubmissionFileFormatter(SubmissionFile submissionFile)
        {
            _submissionFile = submissionFile;
            _submissionType = _submissionFile.SubmissionType;
        }

        public SubmissionFileFormatter(SubmissionFile submissionFile, string submissionType)
        {
            _submissionFile = submissionFile;
            _submissionType = submissionType;
        }

        public string DisplayNamePortal
        {
            get
            {
                string displayName = string.Empty;
                if (_submissionFile.Parent != null)
                {
                    // Parent is cast to Document in each property that reads it, so a Parent of
                    // any other type throws InvalidCastException.
                    var document = (Document)_submissionFile.Parent;
                    string postingDate = _submissionFile.FormattedPostingDate;
                    if (document.DocType == "CDD")
                    {
                        displayName = document.UserDefinedDescription;
                    }
                    else
                    {
                        displayName = new DocumentFormatter(document).DocTypeDisplayName;
                    }
                    // The date is appended after one space with no trimming, so an empty part
                    // leaves a stray space. For example, a "CDD" document without a description
                    // gives a single space followed by the date.
                    displayName = string.Format("{0} {1}", displayName, postingDate);
                }
                return displayName;
            }
        }

        public string DisplayNamePortalElf
        {
            get
            {
                if (_submissionFile.Parent != null)
                {
                    var document = (Document)_submissionFile.Parent;
                    // Checks run in order. A "CDD" document gives its own description alone.
                    // Otherwise the document's description, or failing that the file's, is added
                    // after the label. For example, a "POS" document with no description and file
                    // description "Appendix A" gives "Preliminary Official Statement - Appendix
                    // A".
                    if (document.DocType == "CDD")
                    {
                        return document.UserDefinedDescription;
                    }
                    if (!string.IsNullOrEmpty(document.UserDefinedDescription))
                    {
                        return string.Format("{0} - {1}", new DocumentFormatter(document).DocTypeDisplayName, document.UserDefinedDescription);
                    }
                    if (!string.IsNullOrEmpty(_submissionFile.UserDefinedDescription))
                    {
                        return string.Format("{0} - {1}", new DocumentFormatter(document).DocTypeDisplayName, _submissionFile.UserDefinedDescription);
                    }
                    return new DocumentFormatter(document).DocTypeDisplayName;
                }
                // Without a Parent, only the file's own description is available.
                return _submissionFile.UserDefinedDescription;
            }
        }

        public string GetMVCDocumentDisplayName
        {
            get
            {
                var displayName = string.Empty;
                if (_submissionFile.Parent != null)
                {
                    var document = (Document)_submissionFile.Parent;
                    string postingDate = _submissionFile.FormattedPostingDate;
                    string base_text = document.DocType == "CDD" ? document.UserDefinedDescription : new DocumentFormatter(document).DocTypeDisplayName;
                    // Always uses the three-part pattern, so an empty file description still
                    // leaves the dash and a double space before the date.
                    displayName = string.Format("{0} - {1} {2}", base_text, _submissionFile.UserDefinedDescription, postingDate);
                }
                return displayName;
            }
        }

        public string DisplayNamePortalForArchive
        {
            get
            {
                string displayName = string.Empty;
                if (_submissionFile.Parent != null)
                {
                    var document = (Document)_submissionFile.Parent;
                    // The file's own description takes priority here, unlike in the other portal
                    // names, and no date is added.
                    if (!string.IsNullOrEmpty(_submissionFile.UserDefinedDescription))
                    {
                        displayName = _submissionFile.UserDefinedDescription;
                    }
                    else if (document.DocType == "CDD")
                    {
                        displayName = document.UserDefinedDescription;
                    } else
                    {
                        displayName = new DocumentFormatter(document).DocTypeDisplayName;
                    }                    
                }
                return displayName;
            }
        }

        public string DisplayNamePortalWithoutPostingDate
        {
            get
            {
                string displayName = string.Empty;
                if (_submissionFile.Parent != null)
                {
                    var document = (Document)_submissionFile.Parent;
                    displayName = document.DocType == "CDD" ? document.UserDefinedDescription : new DocumentFormatter(document).DocTypeDisplayName;
                }
                return displayName;
            }
        }

        public string DisplayName
        {            
            get
            {
                var displayName = new StringBuilder();
                var formattedPostingDate = string.Empty;
                var formattedReceivedDate = string.Empty;

                // Resolved on each read, so an empty type passed to the constructor still picks up
                // the file's SubmissionType.
                _submissionType = string.IsNullOrEmpty(_submissionType) ? _submissionFile.SubmissionType : _submissionType;
                // Without a Parent both dates stay empty, and the Trim calls below absorb the
                // spaces. For example, FileOrder 2 with no Parent gives "File 2".
                if (_submissionFile.Parent != null)
                {
                    formattedPostingDate = _submissionFile.FormattedPostingDate;
                    // Only "AV" submissions take the received-on date, and other types take the
                    // received-from-issuer date. The received date is printed only for "PM", "AR"
                    // and "AV".
                    if (_submissionType == "AV")
                    {
                        formattedReceivedDate = _submissionFile.FormattedReceivedOnDate;
                    }
                    else
                    {
                        formattedReceivedDate = _submissionFile.FormattedReceivedFromIssuerDate;
                    }
                }
                if (string.IsNullOrEmpty(_submissionFile.UserDefinedDescription))
                {
                    if (_submissionType == "PS")
                    {
                        // For "PS" without a file description, the name comes from
                        // DisplayNamePortal, which is empty when there is no Parent.
                        displayName.Append(DisplayNamePortal);
                    }
                    else if (_submissionType == "PM" || _submissionType == "AR" || _submissionType == "AV")
                    {
                        displayName.Append(string.Format("File {0} {1} {2}", _submissionFile.FileOrder, formattedPostingDate, formattedReceivedDate).Trim());
                    }
                    else
                    {
                        displayName.Append(string.Format("File {0} {1}", _submissionFile.FileOrder, formattedPostingDate).Trim());
                    }
                }
                else if (_submissionType == "PM" || _submissionType == "AR" || _submissionType == "AV")
                {
                    // Trim only cleans the ends, so an empty posting date between a description
                    // and a received date leaves a double space.
                    displayName.Append(string.Format("{0} {1} {2}", _submissionFile.UserDefinedDescription, formattedPostingDate, formattedReceivedDate).Trim());
                }
                else
                {
                    displayName.Append(string.Format("{0} {1}", _submissionFile.UserDefinedDescription, formattedPostingDate).Trim());
                }
                if (_submissionFile.Status == "NOTCURRENT")
                {
                    displayName.Append(" (Archived)");
                }
                return displayName.ToString();
            }
        }

        public string FileUrl
        {
            get
            {
                // Only the last path segment of LogicalFileName goes into the URL.
                return string.Format(NavigationPathMap.FileUrl, Path.GetFileName(_submissionFile.LogicalFileName));
            }
        }

        public string DpFileUrl
        {
            get
            {
                // Without a FileId, the URL is built from TempFileName's last segment and the
                // temporary-file URL pattern read from configuration.
                if (!string.IsNullOrEmpty(_submissionFile.FileId))
                {
                    return string.Format(NavigationPathMap.DpFileUrl, Path.GetFileName(_submissionFile.LogicalFileName));
                }

                return string.Format(NavigationPathMap.TemporaryFileUrl(Emma.Config.Configuration.Instance), 
                    Path.GetFileName(_submissionFile.TempFileName));
            }
        }
    }
}
