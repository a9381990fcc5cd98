/*
 * Declares security reads: NIIDS data for a CUSIP-9 list with a batch argument defaulting to 300,
 * one Security, and ARS, VRDO and ARD availability.
 */
using System.Collections.Generic;
using NorroRen.Business.DataAccess.DTO;
using NorroRen.BusinessModel.Model;

namespace NorroRen.Business.DataAccess.DAO
{
    public interface ISecurityDAO
    {
        List<PPNiidsDataDTO> GetNiidsSecuritiesWithoutNiidsRollup(List<string> cusip9s, int splitCusipBatch = 300);
        Security GetSecurity(string cusip9);
        ArsVrdoArdAvailability GetHasArsHasVrdoHasArd(string securityId);
    }
}
