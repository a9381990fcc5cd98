// Stand-in for the outside gateway sign-in web API client (GatewayAuthClientLib and
// GatewayAuthDataModel.DTO). The sign-in service is not rebuilt: this client answers from what the
// caller put in. WriteGuid issues a one-use GUID for a user id; AuthenticateGuid answers Success
// with the user the GUID was issued for (and forgets it), NotFound otherwise.
// A host or test may also put users in with PutGuid.
using System;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;
using GatewayAuthDataModel.DTO;

namespace GatewayAuthDataModel.DTO
{
    public enum ResponseCode
    {
        Success,
        NotFound
    }

    public class User
    {
        public string UserId { get; set; }
    }

    public class UserAuthenicationResponse
    {
        public ResponseCode ResponseCode { get; set; }
        public User User { get; set; }
    }

    public class GuidInfo
    {
        public string Guid { get; set; }
    }

    public class GuidResponse
    {
        public ResponseCode ResponseCode { get; set; }
        public GuidInfo GuidInfo { get; set; }
    }
}

namespace GatewayAuthClientLib
{
    public interface IGatewayAuthClient
    {
        UserAuthenicationResponse AuthenticateGuid(string guid, string appId);
        GuidResponse WriteGuid(string userId);
    }

    public class GatewayWebAPIClient : IGatewayAuthClient
    {
        private static readonly Dictionary<string, string> IssuedGuids = new Dictionary<string, string>();

        public GatewayWebAPIClient(X509Certificate2 certificate, object messageHandler, string baseUrl)
        {
            BaseUrl = baseUrl;
        }

        public string BaseUrl { get; private set; }

        public static void PutGuid(string guid, string userId)
        {
            lock (IssuedGuids)
            {
                IssuedGuids[guid] = userId;
            }
        }

        public UserAuthenicationResponse AuthenticateGuid(string guid, string appId)
        {
            string userId;
            lock (IssuedGuids)
            {
                if (guid == null || !IssuedGuids.TryGetValue(guid, out userId))
                {
                    return new UserAuthenicationResponse { ResponseCode = ResponseCode.NotFound };
                }
                IssuedGuids.Remove(guid);
            }
            return new UserAuthenicationResponse { ResponseCode = ResponseCode.Success, User = new User { UserId = userId } };
        }

        public GuidResponse WriteGuid(string userId)
        {
            var guid = Guid.NewGuid().ToString();
            PutGuid(guid, userId);
            return new GuidResponse { ResponseCode = ResponseCode.Success, GuidInfo = new GuidInfo { Guid = guid } };
        }
    }
}
