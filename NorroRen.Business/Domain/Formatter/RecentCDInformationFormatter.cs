/*
 * Turns a recent continuing-disclosure record into link text, a file URL and a details-page URL.
 * Each value is empty when the ids it needs are missing.
 */
using NorroRen.BusinessModel.Model;

namespace NorroRen.Business.Domain.Formatter
{
    public class RecentCDInformationFormatter
    {
        private readonly RecentCDInformation _recentCDInformation;

        public RecentCDInformationFormatter(RecentCDInformation recentCDInformation)
        {
            _recentCDInformation = recentCDInformation;
        }

        public string CDDLinkText
        {
            get
            {               
                // Needs only DocumentId, whereas CDDLinkUrl also needs TransactionId, so "View"
                // can appear alongside an empty URL.
                if (!string.IsNullOrEmpty(_recentCDInformation.DocumentId))
                {
                    return "View";
                }
                return string.Empty;
            }
        }

        public string CDDLinkUrl
        {
            get
            {
                // Both ids must be present because the logical file name is built from them.
                if (!string.IsNullOrEmpty(_recentCDInformation.DocumentId) && !string.IsNullOrEmpty(_recentCDInformation.TransactionId))
                {
                    // A throwaway SubmissionFile is used only to derive LogicalFileName for the
                    // submission's first file, whose number 1 goes in the name's FileId part.
                    var submissionFile = new SubmissionFile {DocumentId = _recentCDInformation.DocumentId, TransactionId = _recentCDInformation.TransactionId, FileId = "1"};
                    return string.Format(NavigationPathMap.FileUrl, submissionFile.LogicalFileName);
                }
                
                return string.Empty;
            }
        }

        public string CDDetailsLinkUrl
        {
            get
            {
                if (!string.IsNullOrEmpty(_recentCDInformation.SubmissionId))
                {
                    // Only the exact value "CD" picks the continuing-disclosure page. Any other
                    // market type, including null, gets the financial-reporting page with the same
                    // SubmissionId.
                    if (_recentCDInformation.SecondaryMarketType == "CD")
                    {
                        return string.Format(NavigationPathMap.ContinuingDisclosureDetails,
                                             _recentCDInformation.SubmissionId);
                    }

                    return string.Format(NavigationPathMap.FinancialReportingDetails,
                                             _recentCDInformation.SubmissionId);
                }

                return string.Empty;
            }
        }
    }
}
