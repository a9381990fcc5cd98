using System;
using System.Collections.Generic;
using System.Linq;
using NorroRen.BusinessModel.Model;
using Xunit;

namespace NorroRen.Tests.Model
{
    [EnUs]
    public class UserRightsTests
    {
        /// <summary>
        /// The order must match the order of each expected list in the cases below, because the
        /// sequences are compared in order.
        /// </summary>
        private static readonly string[] Flags =
        {
            "IsTorrotoSupervisor", "IsTorrotoStaff", "CanSubmitPM", "CanViewPM", "CanSubmitCD", "CanViewCD",
            "CanSubmitFR", "CanViewFR", "CanSubmitShort", "CanViewShort", "CanSubmitVOS", "CanViewVOS",
            "CanSubmitPresale", "CanViewPresale", "CanSubmitG45", "CanViewG45", "HasEmmaTradeReportingRights",
            "CanSubmitG37", "IsG37Supervisor", "CanViewG37", "IsIPMAgent", "CanViewIssuerDashboard"
        };

        private static string[] List(string commaList)
        {
            // RemoveEmptyEntries makes "" an empty array, so the first case grants nothing.
            return commaList.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
        }

        // Rights hold the role names the settings give (config/App.config).
        [Theory]
        [InlineData("", "")]
        [InlineData("CD_SUBMITTER", "CanSubmitCD,CanViewCD")]
        [InlineData("PM_SUBMITTER,FR_SUBMITTER", "CanSubmitPM,CanViewPM,CanSubmitFR,CanViewFR")]
        [InlineData("SHORT_SUBMITTER,VOS_SUBMITTER,PRESALE_SUBMITTER,G45_SUBMITTER",
            "CanSubmitShort,CanViewShort,CanSubmitVOS,CanViewVOS,CanSubmitPresale,CanViewPresale,CanSubmitG45,CanViewG45")]
        [InlineData("TORROTO_SUPERVISOR", "IsTorrotoSupervisor,CanSubmitPM,CanViewPM,CanSubmitCD,CanViewCD,CanSubmitFR,CanViewFR,"
            + "CanSubmitShort,CanViewShort,CanSubmitVOS,CanViewVOS,CanSubmitPresale,CanViewPresale,CanSubmitG45,CanViewG45")]
        [InlineData("TORROTO_STAFF", "IsTorrotoStaff,CanViewPM,CanViewCD,CanViewFR,CanViewShort,CanViewVOS,CanViewPresale,CanViewG45")]
        [InlineData("G37_SUBMITTER", "CanSubmitG37,CanViewG37")]
        [InlineData("G37_SUPERVISOR", "IsG37Supervisor,CanViewG37")]
        [InlineData("TRADE_REPORT,IPM_AGENT", "HasEmmaTradeReportingRights,IsIPMAgent,CanViewIssuerDashboard")]
        [InlineData("OTHER", "")]
        public void RightsGrantSubmitAndViewPermissions(string rights, string granted)
        {
            // A supervisor gets submit and view for PM through G45 but not G37. Staff get view
            // only. A G37 supervisor views but cannot submit. IPM_AGENT also opens the issuer
            // dashboard. Unknown rights grant nothing.
            var user = new EmmaTORROTOUserData { Rights = List(rights) };

            // A renamed property makes GetProperty return null, and the test then throws instead
            // of failing on the assertion.
            var actual = Flags.Where(f => (bool)typeof(EmmaTORROTOUserData).GetProperty(f).GetValue(user));

            Assert.Equal(List(granted), actual);
        }

        [Theory]
        [InlineData("Dealer,FormalIssuer", "CD_SUBMITTER", "ISSUER,FORMALISSUER,SMAGENT")]
        [InlineData("Agent", "FR_SUBMITTER", "SMAGENT,FORMALSMAGENT")]
        [InlineData("Dealer", "", "")]
        [InlineData("Issuer,FormalObligor", "CD_SUBMITTER", "ISSUER,OBLIGOR,FORMALOBLIGOR")]
        [InlineData("FormalSecondaryMarketAgent", "", "SMAGENT,FORMALSMAGENT")]
        [InlineData("SecondaryMarketAgent,MunicipalAdvisor", "", "SMAGENT")]
        public void CdOrganizationTypes(string roles, string rights, string types)
        {
            var organization = new EmmaUserOrganization();
            // Enum.Parse here is case-sensitive, so role names must match ContactType members
            // exactly.
            organization.OrganizationRoles.AddRange(List(roles).Select(r => (ContactType)Enum.Parse(typeof(ContactType), r)));
            var user = new EmmaTORROTOUserData { Organization = organization, Rights = List(rights) };

            // Types depend on both roles and rights. Dealer alone yields none, while
            // FormalSecondaryMarketAgent yields SMAGENT and FORMALSMAGENT even without rights.
            Assert.Equal(List(types), user.GetUserCDOrganizationTypes());
        }

        [Fact]
        public void OrganizationRoles()
        {
            var organization = new EmmaUserOrganization { OrganizationRoles = { ContactType.FormalObligor, ContactType.MunicipalAdvisor } };
            var user = new EmmaTORROTOUserData { Organization = organization };

            Assert.True(user.IsFormalObligor);
            Assert.True(user.IsMA);
            Assert.True(user.CanViewTradeReports);
            // FormalObligor does not imply Obligor, and FormalIssuer does not imply Issuer.
            Assert.False(user.IsDealer || user.IsAgent || user.IsIssuer || user.IsFormalIssuer || user.IsObligor);
            Assert.True(new EmmaTORROTOUserData { Organization = new EmmaUserOrganization { OrganizationRoles = { ContactType.FormalIssuer } } }.CanViewTradeReports);
            // A user without an organization answers false and an empty list rather than throwing.
            Assert.False(new EmmaTORROTOUserData().CanViewTradeReports || new EmmaTORROTOUserData().CanViewCD);
            Assert.Empty(new EmmaTORROTOUserData().GetUserCDOrganizationTypes());
        }

        [Fact]
        public void PrincipalIds()
        {
            var user = new EmmaTORROTOUserData { TorrotoId = "U1" };
            user.AssignedCDSubmissionPrincipals.Add(new SubmissionPrincipal("Org1", "P1", "CD", new[] { "M1", "P2" }));
            user.AssignedCDSubmissionPrincipals.Add(new SubmissionPrincipal("Org2", "P2", "CD"));

            // Each id appears once: P2 is both an extra id of the first principal and the second
            // principal's own id. The user's own id comes last and is present even with no
            // principals.
            Assert.Equal(new[] { "M1", "P2", "P1", "U1" }, user.AllCdPrincipals());
            Assert.Equal(new[] { "U1" }, new EmmaTORROTOUserData { TorrotoId = "U1" }.AllCdPrincipals());

            var organization = new EmmaUserOrganization { TorrotoId = "O1", MergedTorrotoIds = { "O0", "OX" } };
            // The current id comes first, then merged ids in their stored order.
            Assert.Equal(new[] { "O1", "O0", "OX" }, organization.GetCurrentAndOldTorrotoIds());
        }

        [Fact]
        public void PrincipalNamesAndOrder()
        {
            Assert.Equal("City (ABC)", new SubmissionPrincipal("City", "ABC", "PM").CombinedOrganizationNameTorrotoId);
            // An empty id drops the parentheses.
            Assert.Equal("City", new SubmissionPrincipal("City", "", "PM").CombinedOrganizationNameTorrotoId);

            var principals = new List<SubmissionPrincipal>
            {
                new SubmissionPrincipal("Beta", "B", "PM"), new SubmissionPrincipal("Alpha", null, "PM"), new SubmissionPrincipal(null, "Z", "PM")
            };
            // Sorting is by organization name with null first. The null-name principal sorts ahead
            // even though its id would sort last.
            principals.Sort();
            Assert.Equal(new[] { null, "Alpha", "Beta" }, principals.Select(p => p.OrganizationName));
            Assert.True(new SubmissionPrincipal(null, "Z", "PM").CompareTo(new SubmissionPrincipal("Alpha", null, "PM")) < 0);
        }
    }

    [EnUs]
    public class ContactAndAlertTests
    {
        [Theory]
        [InlineData(ContactType.Issuer, "ISSUER")]
        [InlineData(ContactType.Obligor, "OBLIGOR")]
        [InlineData(ContactType.Agent, "AGENT")]
        [InlineData(ContactType.Dealer, "DEALER")]
        [InlineData(ContactType.Document, "DOCUMENT")]
        [InlineData(ContactType.SecondaryMarketAgent, "SMAGENT")]
        [InlineData(ContactType.Submitter, "SUBMITTER")]
        [InlineData(ContactType.TORROTO, "TORROTO")]
        [InlineData(ContactType.FormalIssuer, "FORMALISSUER")]
        [InlineData(ContactType.FormalObligor, "FORMALOBLIGOR")]
        [InlineData(ContactType.FormalSecondaryMarketAgent, "FORMALSMAGENT")]
        [InlineData(ContactType.MunicipalAdvisor, "MA")]
        public void ContactTypeCodes(ContactType type, string code)
        {
            Assert.Equal(code, ContactTypeMapper.GetStringValueForContactType(type));
            Assert.Equal(type, ContactTypeMapper.GetEnumFromStringValue(code));
            // Lookup from a code ignores case.
            Assert.Equal(type, ContactTypeMapper.GetEnumFromStringValue(code.ToLower()));
        }

        [Fact]
        public void UnknownContactTypeCodes()
        {
            Assert.Null(ContactTypeMapper.GetEnumFromStringValue("xyz"));
            Assert.Equal("", ContactTypeMapper.GetStringValueForContactType(null));
        }

        // What counts as a changed alert subscription.
        [Fact]
        public void AlertFlagChanges()
        {
            // A factory gives each case a fresh registration, so mutations never reach old.
            Func<AlertRegistration> registration = () => new AlertRegistration("037833100")
            {
                GroupName = "G", TradeAlertFlag = true, CDEventDocAlertFlag = true, CDABSDocAlertFlag = false, CDBLDocAlertFlag = false,
                SubscribedEventSubcategories = { 1, 2 }, SubscribedFinSubcategories = { 3 }
            };
            var old = registration();

            Assert.True(old.AreAlertFlagsAndGroupNameEqual(registration()));
            Assert.True(old.AreAlertFlagsWithSubtypesAndGroupNameEqual(registration()));

            var renamed = registration();
            renamed.GroupName = "H";
            // AreAllAlertFlagsEqual ignores the group name; the "AndGroupName" variants do not.
            Assert.True(old.AreAllAlertFlagsEqual(renamed));
            Assert.False(old.AreAlertFlagsAndGroupNameEqual(renamed));
            Assert.False(old.AreAlertFlagsWithSubtypesAndGroupNameEqual(renamed));

            var tradeOff = registration();
            tradeOff.TradeAlertFlag = false;
            Assert.False(old.AreAllAlertFlagsEqual(tradeOff));
            Assert.False(old.AreAllAlertFlagsWithSubtypesEqual(tradeOff));

            var absOn = registration();
            absOn.CDABSDocAlertFlag = true;
            Assert.False(old.AreAllAlertFlagsEqual(absOn));

            var bankLoanOn = registration();
            bankLoanOn.CDBLDocAlertFlag = true;
            Assert.False(old.AreAllAlertFlagsWithSubtypesEqual(bankLoanOn));

            var reordered = registration();
            reordered.SubscribedEventSubcategories = new List<int> { 2, 1 };
            // Subcategory lists are compared regardless of order.
            Assert.True(old.AreAllAlertFlagsWithSubtypesEqual(reordered));

            var otherSubcategory = registration();
            otherSubcategory.SubscribedFinSubcategories = new List<int> { 4 };
            Assert.False(old.AreAllAlertFlagsWithSubtypesEqual(otherSubcategory));
            // A superset is not equal, and neither is a list with a duplicate in place of a
            // distinct value.
            otherSubcategory.SubscribedFinSubcategories = new List<int> { 3, 4 };
            Assert.False(old.AreAllAlertFlagsWithSubtypesEqual(otherSubcategory));
            var repeated = registration();
            repeated.SubscribedEventSubcategories = new List<int> { 1, 1 };
            Assert.False(repeated.AreAllAlertFlagsWithSubtypesEqual(old));
        }
    }
}
