/*
 * Wraps one web service client per instance, passing dealer searches straight through and turning
 * the returned sequences into lists.
 */
using System.Collections.Generic;
using System.Linq;
using Emma.Config;
using NorroRen.Business.DataAccess.TorrotoIlogWSProxy;

namespace NorroRen.Business.Domain {
    public class TorrotoIlogWSDataProvider : ITorrotoIlogWSDataProvider {
        private readonly TorrotoIlogWSClient _service;

        public TorrotoIlogWSDataProvider() {
            // The client is built once by WebServiceFactory and reused by every search on this
            // instance.
            _service = WebServiceFactory.Create<TorrotoIlogWSClient, ITorrotoIlogWS>();
        }

        public List<DealerMAOrg> DealerMASearch(string torrotoId, string dealerName) {
            return _service.DealerMASearch(torrotoId, dealerName).ToList();
        }

        /// <summary>
        /// This search takes only a dealer name, without an ID.
        /// </summary>
        public List<OrgName> IterativeDealerMASearch(string dealerName) {
            return _service.IterativeDealerMASearch(dealerName).ToList();
        }

    }
}
