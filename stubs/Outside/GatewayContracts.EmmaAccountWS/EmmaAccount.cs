// Stand-in for the outside GatewayContracts library (namespace EmmaAccountWS.Model): the data
// contracts of the portal-account service, and the result codes of a saved-search insert.
using System;
using System.Runtime.Serialization;

namespace GatewayContracts.EmmaAccountWS.Model
{
    [DataContract]
    public class EmmaAccount
    {
        [DataMember] public string AccountId { get; set; }
        [DataMember] public string Email { get; set; }
        [DataMember] public string Pin { get; set; }
        [DataMember] public bool IsLegacyUser { get; set; }
        [DataMember] public bool IsConfirmed { get; set; }
        [DataMember] public string AccountRole { get; set; }
        [DataMember] public string State { get; set; }
        [DataMember] public DateTime? RoleAttestationDate { get; set; }
        [DataMember] public string UpdateUser { get; set; }
        [DataMember] public DateTime UpdateDate { get; set; }
        [DataMember] public string FirstName { get; set; }
        [DataMember] public string LastName { get; set; }
        [DataMember] public bool IsMigrated { get; set; }
    }

    [DataContract]
    public class LinkedUsers
    {
    }

    /// <summary>
    /// The codes that a saved-search insert returns (see EmmaAccountDao.InsertSavedSearch_Transactional).
    /// </summary>
    public static class SavedSearchInsertStatus
    {
        public const int DUPLICATE_RECORD = 0;
        public const int SUCCESS = 1;
        public const int MAX_EXCEED = 2;
    }
}
