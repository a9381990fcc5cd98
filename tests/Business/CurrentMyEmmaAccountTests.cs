using System;
using System.Collections.Generic;
using System.Web;
using GatewayContracts.EmmaAccountWS.Model;
using NorroRen.Business.DataAccess.GatewayWS2Proxy;
using NorroRen.Business.Domain;
using NorroRen.Business.Domain.Authentication;
using Xunit;

namespace NorroRen.Tests.Business
{
    // The signed-in account, the gateway user, the authorised systems and the gateway user data,
    // kept in the session of a real request.
    public class CurrentMyEmmaAccountTests : IDisposable
    {
        public void Dispose()
        {
            WebHostKit.Reset();
        }

        [Fact]
        public void AccountState_LivesInTheSession_AcrossInstances()
        {
            var session = WebHostKit.Start().Session;

            // These instances are discarded; the values live in the session, so a fresh instance
            // reads them back.
            new CurrentMyEmmaAccount { EmmaAccount = new EmmaAccount { AccountId = "u-7" }, GatewayUserId = "G1" };
            new UserAuthorizedSystems().SetUserAuthorizedSystems(new Dictionary<string, string> { { UserAuthorizedSystems.MyEmma, "Y" }, { UserAuthorizedSystems.Gateway, "N" } });
            new UserSessionProxy().UserData = new User2 { UserId = "G1" };

            var current = new CurrentMyEmmaAccount();
            Assert.Equal(new object[] { "u-7", "G1", true }, new object[] { current.EmmaAccountUserId, current.GatewayUserId, current.MergedUserHasSession });
            // The authorised systems are kept in the session as a JSON string under
            // "AuthorizedSystems".
            Assert.Equal("{\"MyEMMA\":\"Y\",\"Gateway\":\"N\"}", session["AuthorizedSystems"]);
            Assert.Equal(new Dictionary<string, string> { { "MyEMMA", "Y" }, { "Gateway", "N" } }, UserAuthorizedSystems.GetUserAuthorizedSystems());
            Assert.Equal("G1", new UserSessionProxy().UserData.UserId);
        }

        [Fact]
        public void WithNoRequest_OrAnEmptySession_NothingIsSignedIn()
        {
            // With no current request, every property reads as null or false rather than throwing.
            var current = new CurrentMyEmmaAccount();
            Assert.Equal(new object[] { null, null, null, false }, new object[] { current.EmmaAccount, current.GatewayUserId, current.AuthorizedSystems, current.MergedUserHasSession });

            WebHostKit.Start();

            Assert.Null(current.EmmaAccountUserId);
            // An empty session gives an empty dictionary, not null.
            Assert.Empty(UserAuthorizedSystems.GetUserAuthorizedSystems());
            Assert.Null(new UserSessionProxy().UserData);
        }
    }
}
