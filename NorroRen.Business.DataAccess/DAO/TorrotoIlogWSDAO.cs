/*
 * Passes merged-id and dealer-org lookups through to a web service client and copies each returned
 * sequence into a new List.
 */
using NorroRen.Business.DataAccess.TorrotoIlogWSProxy;
using System.Collections.Generic;
using System.Linq;
using Emma.Config;

namespace NorroRen.Business.DataAccess.DAO
{
    public class TorrotoIlogWSDAO: ITorrotoIlogWSDAO
    {
        /// <summary>
        /// The client that every lookup goes through, set once by whichever constructor runs.
        /// </summary>
        private readonly TorrotoIlogWSClient _service;

        /// <summary>
        /// Builds the client through WebServiceFactory with a null argument.
        /// </summary>
        public TorrotoIlogWSDAO()
        {
            _service = WebServiceFactory.Create<TorrotoIlogWSClient, ITorrotoIlogWS>(null);
        }

        /// <summary>
        /// Uses the given client as it is.
        /// </summary>
        public TorrotoIlogWSDAO(TorrotoIlogWSClient client)
        {
            _service = client;
        }

        public List<string> GetMergedTorrotoIds(string parentTorrotoId)
        {
            return _service.GetMergedTorrotoIds(parentTorrotoId).ToList();
        }

        public List<DealerMAOrg> SearchDealerMaOrgs(string torrotoId, string orgName)
        {
            return _service.DealerMASearch(torrotoId, orgName).ToList();
        }
    }
}
