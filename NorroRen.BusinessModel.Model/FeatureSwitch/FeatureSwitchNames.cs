/*
 * String names for individual feature switches, kept as constants.
 */
using System.Diagnostics.CodeAnalysis;

namespace NorroRen.BusinessModel.Model.FeatureSwitch
{
    /// <summary>
    /// Excluded from code coverage results; several values differ from their member names, such as
    /// G45FormChanges as "G45FC" and CusipGroupNotices as "CGN", so search by value when tracing a
    /// switch.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public static class FeatureSwitchNames
    {
        public const string EmmaLogo = "EmmaLogo";
        public const string CdAgentSubmit = "CDAgentSubmit";
        public const string TreasuryYieldCurve = "TreasuryYieldCurve";
        public const string G45FormChanges = "G45FC";
        public const string CdAudit = "CDAudit";
        public const string AFD = "AFD";
        public const string FileUploadVirusScan = "FileUploadVirusScan";
        public const string DropCusip6Seq = "DropCusip6Seq";
        public const string CsmIssueDetailRating = "CsmIssueDetailRating";
        public const string CusipGroupNotices = "CGN";
        public const string NIC2 = "NIC2";
        public const string EMMALabsLinks = "EMMALabsLinks";
        public const string ICEYieldCurve = "ICEYieldCurve";
        public const string SubjectedToObjectiveCriteria = "SubjectedToObjectiveCriteria";
    }
}
