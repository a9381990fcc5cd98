/*
 * Gets and sets lists of RelatedSecurity items for a given cusip string.
 */
using SecurityMaster.Contracts.Kbs;
using System.Collections.Generic;

namespace NorroRen.Business.Domain
{
    public interface ISecuritySessionManager {

        List<RelatedSecurity> GetRelatedCusips(string cusip);

        void SetRelatedCusips(string cusip, List<RelatedSecurity> securities);
    }
}
