/*
 * Sets up cookies from an account id, a remember-me flag and a role attestation date, and returns
 * an account id.
 */
using System;

namespace NorroRen.Business.Domain
{
    public interface IUserAccountCookieManager
    {
        void SetupCookies(string userAccountId, bool rememberMe, DateTime roleAttestationDate);

        string GetEmmaAccountId();
    }
}
