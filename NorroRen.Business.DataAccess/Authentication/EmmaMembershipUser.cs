using NorroRen.BusinessModel.Model;
using log4net;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Security;

namespace NorroRen.Business.DataAccess.Authentication
{
    /// <summary>
    /// This class extends the standard MembershipUser class in the .NET framework, so that
    /// we can provide access to the additional information retrieved from TORROTO GatewayClient.
    /// In particular we are adding the EmmaTORROTOUserData object which contains information like
    /// original TORROTO user id, organization and employees assigned to the organization.
    /// </summary>
    public class EmmaMembershipUser : MembershipUser
    {
        /// <summary>
        /// Holds the gateway profile built by the mapper; it can be null when created with the
        /// parameterless constructor.
        /// </summary>
        public EmmaTORROTOUserData EmmaTORROTOUserData { get; set; }

        public List<string> Rights { get; set; }

        /// <summary>
        /// The parameterless constructor starts Rights as an empty list so callers can add to it
        /// right away.
        /// </summary>
        public EmmaMembershipUser()
        {
            this.Rights = new List<string>();
        }

        public EmmaMembershipUser(string providerName, 
                    string name, 
                    object providerUserKey,
                    string email, 
                    string passwordQuestion, 
                    string comment,
                    bool isApproved, 
                    bool isLockedOut, 
                    DateTime creationDate, 
                    DateTime lastLoginDate,
                    DateTime lastActivityDate, 
                    DateTime lastPasswordChangedDate, 
                    DateTime lastLockoutDate, 
                    EmmaTORROTOUserData emmaTORROTOUserData,
                    List<string> rights)
            : base(providerName, name, providerUserKey, email, passwordQuestion, comment,
                isApproved, isLockedOut, creationDate, lastLoginDate, lastActivityDate,
                lastPasswordChangedDate, lastLockoutDate)
        {
            this.EmmaTORROTOUserData = emmaTORROTOUserData;
            // The list is stored as given, not copied, and may be null if the caller passes null.
            this.Rights = rights;
        }
    }
}
