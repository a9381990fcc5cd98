using System;
using GatewayContracts.EmmaAccountWS.Model;
using NorroRen.Business.DataAccess.WS;
using StandIns.Services;
using Xunit;

namespace NorroRen.Tests.Services
{
    /// <summary>EmmaAccountWS (endpointEAS) against the hosted account service stand-in.</summary>
    public class EmmaAccountWsTests
    {
        /// <summary>
        /// xUnit builds a new instance per test, so each test starts with no primed answers and no
        /// recorded calls.
        /// </summary>
        private readonly EmmaAccountStandIn _service = StandInHost.Start<EmmaAccountStandIn>();

        [Fact]
        public void Register_get_and_update_go_to_the_account_service()
        {
            // Only GetUser has a primed reply; the other calls are just recorded.
            _service.Answer("GetUser", new EmmaAccount { AccountId = "u-7", Email = "ann@example.org", IsConfirmed = true, RoleAttestationDate = D.T("2024-03-01") });
            var ws = new EmmaAccountWS();

            ws.RegisterUser(new EmmaAccount { AccountId = "u-7", Email = "ann@example.org", AccountRole = "Investor" });
            var account = ws.GetUser("u-7");
            account.State = "VA";
            ws.UpdateUser(account);

            // SentTo lists calls by operation name in order; [0] is the first, and Args holds the
            // arguments as sent.
            Assert.Equal("Investor", ((EmmaAccount)_service.SentTo("RegisterUser")[0].Args[0]).AccountRole);
            Assert.Equal("u-7", _service.SentTo("GetUser")[0].Args[0]);
            Assert.True(account.IsConfirmed);
            Assert.Equal(D.T("2024-03-01"), account.RoleAttestationDate);
            // The object sent back carries the fields GetUser returned plus the local State
            // change.
            var updated = (EmmaAccount)_service.SentTo("UpdateUser")[0].Args[0];
            Assert.Equal(new[] { "u-7", "ann@example.org", "VA" }, new[] { updated.AccountId, updated.Email, updated.State });
        }

        [Fact]
        public void Pin_is_verified_and_changed_by_the_account_service()
        {
            _service.Answer("VerifyPin", "u-7");
            var ws = new EmmaAccountWS();

            var verified = ws.VerifyPin("u-7", "ann@example.org", "4321");
            ws.UpdatePin("u-7", "9876", "web", D.T("2024-06-12T15:00"));

            Assert.Equal("u-7", verified);
            Assert.Equal(new object[] { "u-7", "ann@example.org", "4321" }, _service.SentTo("VerifyPin")[0].Args);
            // The arguments reach the service unchanged and in parameter order.
            Assert.Equal(new object[] { "u-7", "9876", "web", D.T("2024-06-12T15:00") }, _service.SentTo("UpdatePin")[0].Args);
        }

        [Fact]
        public void Opt_out_flag_is_sent_as_UpdateEmailOptOut()
        {
            new EmmaAccountWS().UpdateEmailOptOutFlag("u-7", true, "web", D.T("2024-06-12"));

            // The operation name differs from the method name: UpdateEmailOptOutFlag calls
            // UpdateEmailOptOut.
            Assert.Equal(new object[] { "u-7", true, "web", D.T("2024-06-12") }, _service.SentTo("UpdateEmailOptOut")[0].Args);
        }
    }
}
