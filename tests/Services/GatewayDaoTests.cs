using System;
using System.Linq;
using Emma.Config;
using NorroRen.Business.DataAccess.DAO;
using NorroRen.Business.DataAccess.GatewayWS2Proxy;
using NorroRen.BusinessModel.Model;
using StandIns.Services;
using Xunit;
using TorrotoIlog = NorroRen.Business.DataAccess.TorrotoIlogWSProxy;

namespace NorroRen.Tests.Services
{
    /// <summary>GatewayUserDAO and ILogWSDAO over GatewayWS2Client, TorrotoIlogWSDAO over TorrotoIlogWSClient.</summary>
    public class GatewayDaoTests
    {
        /// <summary>
        /// xUnit builds a new class instance per test, so each test gets its own gateway host and
        /// answers queued in one test never reach another.
        /// </summary>
        private readonly GatewayWS2StandIn _gateway = StandInHost.Start<GatewayWS2StandIn>();

        [Fact]
        public void Gateway_user_is_read_with_organization_and_principals()
        {
            // The queued reply is what the DAO receives; the assertions check how User2 maps into
            // the business model.
            _gateway.Answer("GetUserData", new User2
            {
                UserId = "jdoe", UserFirstName = "Jane", UserLastName = "Doe", EmailAddress = "jdoe@example.org", Rights = new[] { "CD_SUBMITTER" },
                Organization = new Organization2
                {
                    MSRBID = "A1234", OrgName = "Town of Alder", Type = new[] { "Issuer" },
                    Principals = new[] { new OrganizationA2 { SubmType = "EMMASM", OrgName = "Alder Water", MSRBID = "B5678" } }
                }
            });

            var user = new GatewayUserDAO().GetUserData("jdoe");

            // TorrotoId comes from the organization's MSRBID, not from the user id.
            Assert.Equal(new[] { "Jane", "jdoe@example.org", "A1234", "Town of Alder" }, new[] { user.UserName.UserFirstName, user.EmailAddress, user.TorrotoId, user.Organization.Name });
            Assert.Equal(ContactType.Issuer, user.Organization.OrganizationRoles.Single());
            Assert.Equal("B5678", user.AssignedCDSubmissionPrincipals.Single().TorrotoId);
            Assert.Equal("jdoe", _gateway.SentTo("GetUserData")[0].Args[0]);
        }

        [Fact]
        public void Gateway_organization_is_read()
        {
            // "unknown" matches no ContactType, so the mapping drops it and only Obligor remains
            // among the roles.
            _gateway.Answer("GetOrgData", new Organization2 { MSRBID = "A1234", OrgName = "Town of Alder", City = "Alder", MergedTorrotoIds = new[] { "A0999" }, Type = new[] { "Obligor", "unknown" } });

            var org = new GatewayUserDAO().GetOrgData("A1234");

            Assert.Equal(new[] { "A1234", "Town of Alder", "Alder", "A0999" }, new[] { org.TorrotoId, org.Name, org.Address.City, org.MergedTorrotoIds.Single() });
            Assert.Equal(ContactType.Obligor, org.OrganizationRoles.Single());
            Assert.Equal("A1234", _gateway.SentTo("GetOrgData")[0].Args[0]);
        }

        [Fact]
        public void Organization_names_are_asked_in_partitions_of_250()
        {
            // 260 ids make one full partition of 250 plus a remainder of 10, so the DAO must call
            // the service twice.
            var ids = Enumerable.Range(1, 260).Select(i => "T" + i).ToList();
            // Answers are consumed in order, one per call; the result is both replies joined.
            _gateway.Answer("GetMultipleOrgNames", new[] { new OrgName { TorrotoId = "T1", OrganizationName = "First" } })
                .Answer("GetMultipleOrgNames", new[] { new OrgName { TorrotoId = "T260", OrganizationName = "Last" } });

            var names = new GatewayUserDAO().GetMultipleOrgNames(ids);

            Assert.Equal(new[] { "First", "Last" }, names.Select(n => n.OrganizationName));
            var sent = _gateway.SentTo("GetMultipleOrgNames").Select(c => (string[])c.Args[0]).ToList();
            Assert.Equal(new[] { 250, 10 }, sent.Select(s => s.Length));
            // The second call starts at the 251st id, so partitions keep the input order.
            Assert.Equal("T251", sent[1][0]);
        }

        [Theory]
        [InlineData(100, true)]
        [InlineData(200, false)]
        public void Invitation_by_email_succeeds_only_on_code_100(int retCode, bool succeeds)
        {
            // Only RetCode 100 counts as success; any other code must surface as an exception.
            _gateway.Answer("IdentifyUserByEmail", new IdentifyUserByEmailResponse { RetCode = retCode });

            var error = Record.Exception(() => new GatewayUserDAO().SendInvitationToUserByEmailAddress("admin", "ann@example.org", ContactType.underwriter));

            Assert.Equal(succeeds, error == null);
            // An underwriter invitation goes out as RoleType.SMAgent, so the contact type is
            // translated before sending.
            Assert.Equal(new object[] { "admin", "ann@example.org", RoleType.SMAgent }, _gateway.SentTo("IdentifyUserByEmail")[0].Args);
        }

        [Fact]
        public void Ilog_authentication_as_EMMA()
        {
            _gateway.Answer("Authenticate", new User2 { UserId = "jdoe", Rights = new[] { "PM_SUBMITTER" } });
            var dao = new ILogWSDAO();

            var user = dao.Authenticate("jdoe", "secret");

            Assert.Equal(new[] { "PM_SUBMITTER" }, dao.GetUserRights(user));
            // ILogWSDAO adds the application name "EMMA" as a third argument the caller never
            // passes.
            Assert.Equal(new object[] { "jdoe", "secret", "EMMA" }, _gateway.SentTo("Authenticate")[0].Args);
        }

        [Fact]
        public void Ilog_authentication_refused_throws()
        {
            // A null user from Authenticate means refusal and must become a DAOException, not a
            // null result.
            _gateway.Answer("Authenticate", null);

            Assert.Throws<DAOException>(() => new ILogWSDAO().Authenticate("jdoe", "wrong"));
        }

        [Fact]
        public void G37_registrant_look_ups()
        {
            // TorrotoIlogWSDAO talks to a separate service, so it needs its own host.
            var ilog = StandInHost.Start<TorrotoIlogWSStandIn>();
            ilog.Answer("GetMergedTorrotoIds", new[] { "A1234", "A2345" })
                .Answer("DealerMASearch", new[] { new TorrotoIlog.DealerMAOrg { TorrotoId = "D0001", Name = "Bay Securities" } });
            var dao = new TorrotoIlogWSDAO();

            var merged = dao.GetMergedTorrotoIds("A1234");
            var dealers = dao.SearchDealerMaOrgs("", "Bay");

            Assert.Equal(new[] { "A1234", "A2345" }, merged);
            Assert.Equal("Bay Securities", dealers.Single().Name);
            // An empty first argument is sent as "", neither dropped nor turned into null.
            Assert.Equal(new object[] { "", "Bay" }, ilog.SentTo("DealerMASearch")[0].Args);
        }
    }
}
