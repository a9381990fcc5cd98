/*
 * Carries one recent continuing-disclosure submission: the submitter, its type, document and
 * submission IDs, posting time, issuer and sub-types. The constructor starts it with an empty
 * sub-type list and ConfirmationFlag set to true.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace NorroRen.BusinessModel.Model
{
    [Serializable]
    public class RecentCDInformation
    {
        /// <summary>
        /// DisclosureSubTypeCodes is not initialized here, so it stays null until it is set.
        /// </summary>
        public RecentCDInformation()
        {
            DisclosureSubTypes = new List<string>();
            ConfirmationFlag = true;
        }

        public string UserTorrotoId { get; set; }
        public bool ConfirmationFlag { get; set; }
        public ContinuingDisclosureType? DisclosureType { get; set; }
        public string DocumentId { get; set; }
        public DateTime PostingDateTime { get; set; }
        public string SubmissionId { get; set; }
        public string IssuerName { get; set; }
        public string Cusip6 { get; set; }

        public List<string> DisclosureSubTypes { get; set; }
        /// <summary>
        /// Joins the sub-types with ", ", so ["A","B"] gives "A, B" and an empty list gives "".
        /// DisclosureSubTypes must not be set to null.
        /// </summary>
        public string DisclosureCategories
        {
            get
            {
                return string.Join(", ", DisclosureSubTypes.ToArray());
            }
        }

        public string TransactionId { get; set; }
        public int RecordCount { get; set; }
        public List<string> DisclosureSubTypeCodes { get; set; }
        public string SecondaryMarketType { get; set; }
        public bool IsModified { get; set; }
    }
}
