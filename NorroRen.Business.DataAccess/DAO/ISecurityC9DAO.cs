/*
 * Declares SecurityC9 reads by security id, all rows, or lists of CUSIPs, issue ids, CUSIP-6
 * values or issue hashes, plus one insert.
 */
using NorroRen.BusinessModel.Model.SearchTablePopulation;
using System.Collections.Generic;

namespace NorroRen.Business.DataAccess.DAO
{
    public interface ISecurityC9DAO
    {
        SecurityC9 GetSecurityC9(string securityId);
        int InsertSecurityC9(SecurityC9 securityC9);
        List<SecurityC9> GetAllSecurityC9();
        /// <summary>
        /// The batch argument defaults to 300 for CUSIP and CUSIP-6 lists and 100 for issue id and
        /// hash lists, taken from this interface at calls through it.
        /// </summary>
        List<SecurityC9> GetSecurityC9ForCusipList(List<string> cusipList, int splitCusipBatch = 300);
        List<SecurityC9> GetSecurityC9ForIssueIds(List<string> issueIds, int splitCusipBatch = 100);

        List<SecurityC9> GetSecurityC9ForCusip6s(List<string> cusip6s, int splitCusipBatch = 300);

        List<SecurityC9> GetSecurityC9ForIssueHash(List<string> list, int splitCusipBatch = 100);
    }
}
