namespace NorroRen.Business.DataAccess.Authentication
{
    /// <summary>
    /// Result codes returned by the gateway stored procedures, grouped by the operation that yields
    /// them.
    /// </summary>
    public class ILogConstants
    {
        #region ILog:UpdateUserAccountDetails_after
        public const int NO_RIGHTS = 85;    // failed due to no rights
        public const int INVALID_SYSTEM = 83;   // failed due to invalid system
        public const int INVALID_USER_ID = 80;  // failed due to invalid user id
        #endregion ILog:UpdateUserAccountDetails_after

        #region ILog:resetpasswordwithguid_after
        public const int GUID_IN_USE = 75;  // guid in the middle of being activated by user
        public const int EXPIRED_GUID = 73; // guid is expired
        public const int INVALID_PASSWORD = 70; // new password fails strength test
        /// <summary>
        /// This shares the value 70 with INVALID_PASSWORD and INVALID_LOGIN, so the code alone
        /// cannot tell these cases apart.
        /// </summary>
        public const int INVALID_GUID = 70; // failed due to invalid guid
        #endregion

        #region ILog: changepassword_after
        public const int SYSTEM_LOCK = 60;  // Account was locked due to number of pw attempts/security breach
        public const int MANUAL_LOCK = 50;  // Account is/was manual locked by TORROTO admin before user attempts to login to EMMA
        public const int ADMIN_LOCK = 45;   // Account is/was manual locked by EMMA admin before user attempts to EMMA
        public const int CHANGE_PW = 40;    // Account was just manual unlocked by TORROTO, EMMA won't let you in until you create a new password
        #endregion

        #region ILog:updateorganization_after
        public const int ORG_NOTYPE = 35;   // Organization type not found
        public const int ORG_WITHDRAWN = 30;    // Organization has been 'withdrawn' - cannot work with it
        #endregion

        #region Generics
        public const int FAILURE = 1;   // Failure for various reasons - this is the most common result code
        /// <summary>
        /// Zero means nothing was found, not success; success is 100.
        /// </summary>
        public const int NO_RESULT = 0; // No result - previous method (i.e. unlock_account) didn't find anything to use
        public const int INVALID_LOGIN = 70;    // Generic wrong password type error we don't want to give details for
        public const int SUCCESS = 100; // success

        /// <summary>
        /// This shares the value 80 with INVALID_USER_ID.
        /// </summary>
        public const int NO_DATA_FOUND = 80; // No data found

        #endregion
    }
}
