/*
 * Contract returning securities related to a given CUSIP as an array.
 */
using NorroRen.Business.DataAccess.DAO;
using SecurityMaster.Contracts.Kbs;

namespace NorroRen.Business.DataAccess.WS
{
    public interface IEmmaKbsWS
    {
        RelatedSecurity[] GetRelatedCusips(string cusip);
    }
}
