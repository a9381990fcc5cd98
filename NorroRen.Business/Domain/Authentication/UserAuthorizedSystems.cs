/*
 * Keeps the current MyEmma account's authorized systems as one serialized string and reads them
 * back as a string-to-string dictionary. The account and the serializer both come from static
 * properties. When nothing has been assigned, these properties fall back to newly built default
 * instances. Once a value is assigned, it replaces the default for all instances of this class.
 */
using System;
using System.Collections.Generic;
using log4net;

namespace NorroRen.Business.Domain.Authentication
{
    public class UserAuthorizedSystems:IUserAuthorizedSystems
    {
        public const string EmmaDataport = "EMMA Dataport";
        public const string Gateway = "Gateway";
        public const string MyEmma = "MyEMMA";
        private static ICurrentMyEmmaAccount _currentMyEmmaAccount;
        private static IJsonAbstractor _jsonAbstractorMock;
        public static ICurrentMyEmmaAccount CurrentMyEmmaAccount
        {
            get
            {
                return _currentMyEmmaAccount ?? new CurrentMyEmmaAccount();
            }
            set { _currentMyEmmaAccount = value; }
        }
        public static IJsonAbstractor JsonAbstractor
        {
            get
            {
                return _jsonAbstractorMock ?? new JsonAbstractor();
            }
            set { _jsonAbstractorMock = value; }
        }
        public ILog Log = LogManager.GetLogger("Exception");

        public static Dictionary<string, string> GetUserAuthorizedSystems()
        {
            // A null or empty stored string gives a new empty dictionary and is never passed to
            // the deserializer.
            if (!string.IsNullOrEmpty(CurrentMyEmmaAccount.AuthorizedSystems))
            {
                return JsonAbstractor.Deserializer<Dictionary<string, string>>(CurrentMyEmmaAccount.AuthorizedSystems);
            }
            return new Dictionary<string, string>();
        }
        public void SetUserAuthorizedSystems(Dictionary<string, string> authorizedSystems)
        {
            CurrentMyEmmaAccount.AuthorizedSystems = JsonAbstractor.Serializer(authorizedSystems);
            Log.DebugFormat("UserAuthorizedSystem.SetUserAuthorizedSystems - authorizedSystems for current MyEmma Account: {0}", CurrentMyEmmaAccount.AuthorizedSystems);
        }
    }
}
