using System.Collections.Generic;
using GatewayAuthClientLib;
using GMEMergeClientLib;
using NorroRen.Business.Domain.Authentication;
using NorroRen.Business.Domain.GatewayMyEmmaMerge;
using Xunit;

namespace NorroRen.Tests.Business
{
    // One-use sign-in GUIDs through GatewayAuthenticator; the gateway/MyEmma account merge
    // through GatewayMyEmmaMerge, both over their web API clients' stand-ins.
    public class GatewaySignInTests
    {
        public GatewaySignInTests()
        {
            GMEMergeWebAPIClient.ShouldMerge.Clear();
            GMEMergeWebAPIClient.MatchingAccounts.Clear();
            GMEMergeWebAPIClient.MyEmmaAccountIds.Clear();
            GMEMergeWebAPIClient.Rights.Clear();
            GMEMergeWebAPIClient.Guids.Clear();
            GMEMergeWebAPIClient.Merges.Clear();
        }

        [Fact]
        public void AWrittenGuid_SignsItsUserInOnce()
        {
            var authenticator = new GatewayAuthenticator();

            var guid = authenticator.WriteGuid("G1");

            Assert.Equal("G1", authenticator.GuidAuthenticate(guid).UserId);
            // The profiler step name is checked word for word.
            Assert.Equal("AuthenticateGuid for Myemma - AuthService", authenticator.MiniProfilerStep);
            // A GUID is used up by its first successful sign-in; using it again, like an unknown
            // GUID, returns null.
            Assert.Null(authenticator.GuidAuthenticate(guid));
            Assert.Null(authenticator.GuidAuthenticate("never-written"));
        }

        [Fact]
        public void Merge_AnswersFromTheMergeService()
        {
            GMEMergeWebAPIClient.ShouldMerge["ann@example.org"] = true;
            GMEMergeWebAPIClient.MatchingAccounts["ann@example.org"] = new List<string> { "G1", "G2" };
            GMEMergeWebAPIClient.MatchingAccounts["bob@example.org"] = new List<string>();
            GMEMergeWebAPIClient.MyEmmaAccountIds["G1"] = "u-7";
            GMEMergeWebAPIClient.Rights["G1"] = new Dictionary<string, string> { { "MyEMMA", "Y" } };
            GMEMergeWebAPIClient.Guids["g-1"] = "u-7";
            var merge = new GatewayMyEmmaMerge();

            Assert.True(merge.ShouldUserMergeToGateway("ann@example.org"));
            Assert.Equal(new[] { "G1", "G2" }, merge.GetMatchingGatewayAccounts("ann@example.org"));
            Assert.True(merge.MergeAccounts("ann@example.org", "G1"));
            Assert.Equal("u-7", merge.GetMyEmmaUserAccountId("G1"));
            Assert.Equal("Y", merge.GetMatchingGatewayRights("G1")["MyEMMA"]);
            Assert.Equal("u-7", merge.ValidateEmmaGuid("g-1"));
            // An empty match list counts as no account; ann's two matches do not.
            Assert.Equal(new[] { false, true }, new[] { merge.NoMatchingGatewayAccountExists("ann@example.org"), merge.NoMatchingGatewayAccountExists("bob@example.org") });
            // MergeAccounts is recorded exactly once, as the email/gateway-id pair.
            Assert.Equal(new KeyValuePair<string, string>("ann@example.org", "G1"), Assert.Single(GMEMergeWebAPIClient.Merges));
        }

        [Fact]
        public void Merge_ReadsAFailedLookUpAsNo_NullOrEmpty()
        {
            // Nothing is registered, so every look-up fails. Note that
            // NoMatchingGatewayAccountExists reads a failure as false, so a failed look-up is
            // never taken as "no account".
            var merge = new GatewayMyEmmaMerge();

            Assert.False(merge.ShouldUserMergeToGateway("ann@example.org"));
            Assert.Null(merge.GetMatchingGatewayAccounts("ann@example.org"));
            Assert.Null(merge.GetMyEmmaUserAccountId("G1"));
            Assert.Null(merge.GetMatchingGatewayRights("G1"));
            Assert.Equal("", merge.ValidateEmmaGuid("g-1"));
            Assert.False(merge.NoMatchingGatewayAccountExists("ann@example.org"));
        }
    }
}
