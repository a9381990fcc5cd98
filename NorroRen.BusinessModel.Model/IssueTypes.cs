/*
 * Defines the issue-type codes and tests whether a code is one of the three municipal fund
 * security types.
 */
using System;

namespace NorroRen.BusinessModel.Model
{
    public static class IssueTypes
    {
        public const string RefundedSecurity = "REFUNDED";
        public const string NewIssue = "NEWISSUE";
        public const string Remarketing = "REMARKETING";
        public const string Plan529 = "529";
        public const string OtherMFS = "OTHERMFS";
        public const string Able = "ABLE";

        /// <summary>
        /// True only for "529", "OTHERMFS" or "ABLE", in any case, so "able" passes. Null, empty
        /// and the other three codes give false.
        /// </summary>
        public static bool IsValidMFSType(string issueType)
        {
            return Plan529.Equals(issueType, StringComparison.InvariantCultureIgnoreCase)
                || OtherMFS.Equals(issueType, StringComparison.InvariantCultureIgnoreCase)
                || Able.Equals(issueType, StringComparison.InvariantCultureIgnoreCase);
        }
    }
}
