// Stand-in for the outside gateway/MyEmma account-merge web API client (GMEMergeClientLib and
// GMEMergeDataModel.DTO). The merge service is not rebuilt: this client answers from what the
// caller put in through its static tables (shared by every client) and records the merges asked for.
// A look-up of something nobody put in answers NotFound.
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;
using GMEMergeDataModel.DTO;

namespace GMEMergeDataModel.DTO
{
    public enum ResponseCode
    {
        Success,
        NotFound
    }

    public class User
    {
        public string MyEmmaUserAccountId { get; set; }
    }

    public class BooleanResponse
    {
        public ResponseCode ResponseCode { get; set; }
        public bool BoolResponse { get; set; }
    }

    public class MatchingAccountsResponse
    {
        public ResponseCode ResponseCode { get; set; }
        public List<string> MatchingAccounts { get; set; }
    }

    public class MyEmmaUserAccountIdResponse
    {
        public ResponseCode ResponseCode { get; set; }
        public string MyEmmaUserAccountId { get; set; }
    }

    public class AuthorizedSystemsResponse
    {
        public ResponseCode ResponseCode { get; set; }
        public Dictionary<string, string> AuthorizedSystems { get; set; }
    }

    public class UserResponse
    {
        public ResponseCode ResponseCode { get; set; }
        public User User { get; set; }
    }
}

namespace GMEMergeClientLib
{
    public interface IGMEMergeWebAPIClient
    {
        BooleanResponse ShouldUserMergeToGateway(string myEmmaEmailAddress);
        MatchingAccountsResponse GetMatchingGatewayAccounts(string myEmmaEmailAddress);
        BooleanResponse MergeAccounts(string myEmmaEmailAddress, string gatewayUserId);
        MyEmmaUserAccountIdResponse GetMyEmmaUserAccountId(string gatewayUserId);
        AuthorizedSystemsResponse GetMatchingGatewayRights(string gatewayUserId);
        UserResponse AuthenticateWithGuid(string guid, string appId);
    }

    public class GMEMergeWebAPIClient : IGMEMergeWebAPIClient
    {
        /// <summary>E-mail address -> whether that MyEmma user should merge to the gateway.</summary>
        public static readonly Dictionary<string, bool> ShouldMerge = new Dictionary<string, bool>();
        /// <summary>E-mail address -> gateway accounts with that address.</summary>
        public static readonly Dictionary<string, List<string>> MatchingAccounts = new Dictionary<string, List<string>>();
        /// <summary>Gateway user id -> MyEmma user account id.</summary>
        public static readonly Dictionary<string, string> MyEmmaAccountIds = new Dictionary<string, string>();
        /// <summary>Gateway user id -> authorised systems.</summary>
        public static readonly Dictionary<string, Dictionary<string, string>> Rights = new Dictionary<string, Dictionary<string, string>>();
        /// <summary>Guid -> MyEmma user account id.</summary>
        public static readonly Dictionary<string, string> Guids = new Dictionary<string, string>();
        /// <summary>The (e-mail address, gateway user id) pairs merged, in order.</summary>
        public static readonly List<KeyValuePair<string, string>> Merges = new List<KeyValuePair<string, string>>();

        public GMEMergeWebAPIClient(X509Certificate2 certificate, object messageHandler, string endpointUrl)
        {
            EndpointUrl = endpointUrl;
        }

        public string EndpointUrl { get; private set; }

        public BooleanResponse ShouldUserMergeToGateway(string myEmmaEmailAddress)
        {
            bool value;
            var found = Find(ShouldMerge, myEmmaEmailAddress, out value);
            return new BooleanResponse { ResponseCode = found, BoolResponse = value };
        }

        public MatchingAccountsResponse GetMatchingGatewayAccounts(string myEmmaEmailAddress)
        {
            List<string> value;
            var found = Find(MatchingAccounts, myEmmaEmailAddress, out value);
            return new MatchingAccountsResponse { ResponseCode = found, MatchingAccounts = value };
        }

        public BooleanResponse MergeAccounts(string myEmmaEmailAddress, string gatewayUserId)
        {
            lock (Merges)
            {
                Merges.Add(new KeyValuePair<string, string>(myEmmaEmailAddress, gatewayUserId));
            }
            return new BooleanResponse { ResponseCode = ResponseCode.Success, BoolResponse = true };
        }

        public MyEmmaUserAccountIdResponse GetMyEmmaUserAccountId(string gatewayUserId)
        {
            string value;
            var found = Find(MyEmmaAccountIds, gatewayUserId, out value);
            return new MyEmmaUserAccountIdResponse { ResponseCode = found, MyEmmaUserAccountId = value };
        }

        public AuthorizedSystemsResponse GetMatchingGatewayRights(string gatewayUserId)
        {
            Dictionary<string, string> value;
            var found = Find(Rights, gatewayUserId, out value);
            return new AuthorizedSystemsResponse { ResponseCode = found, AuthorizedSystems = value };
        }

        public UserResponse AuthenticateWithGuid(string guid, string appId)
        {
            string value;
            var found = Find(Guids, guid, out value);
            return new UserResponse { ResponseCode = found, User = found == ResponseCode.Success ? new User { MyEmmaUserAccountId = value } : null };
        }

        private static ResponseCode Find<T>(Dictionary<string, T> table, string key, out T value)
        {
            lock (table)
            {
                value = default(T);
                return key != null && table.TryGetValue(key, out value) ? ResponseCode.Success : ResponseCode.NotFound;
            }
        }
    }
}
