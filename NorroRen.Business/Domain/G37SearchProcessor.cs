/*
 * Loads G37 submission rows through the search DAO and fills in each row's dealer name through the
 * gateway data merger, keyed by the row's MSRBID. The two dealer searches join two sources.
 * Organization matches come from the web-service data provider, and alias matches come from the
 * DAO. Rows for the same ID are joined, and the gateway is asked for names only on rows that still
 * lack one. Both dealer searches log any exception to the "Exception" logger and return an empty
 * list, dropping any partial results.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using NorroRen.Business.DataAccess.DAO;
using NorroRen.BusinessModel.Model.G37;
using log4net;

namespace NorroRen.Business.Domain
{
    public class G37SearchProcessor : IG37SearchProcessor
    {
        private readonly IG37SearchDAO _g37SearchDao;
        private readonly IGatewayUserDAO _gatewayUserDao;
        private readonly IGatewayDataMerger _gatewayDataMerger;
        private readonly ITorrotoIlogWSDataProvider _torrotoIlogWsDataProvider;

        /// <summary>
        /// Dependencies are injected so they can be replaced. The parameterless constructor below
        /// builds concrete ones, and its GatewayDataMerger creates its own GatewayUserDAO.
        /// </summary>
        public G37SearchProcessor(IG37SearchDAO g37SearchDao, IGatewayUserDAO gatewayUserDao, IGatewayDataMerger gatewayDataMerger, ITorrotoIlogWSDataProvider torrotoIlogWsDataProvider)
        {
            _g37SearchDao = g37SearchDao;
            _gatewayUserDao = gatewayUserDao;
            _gatewayDataMerger = gatewayDataMerger;
            _torrotoIlogWsDataProvider = torrotoIlogWsDataProvider;
        }

        [ExcludeFromCodeCoverage]
        public G37SearchProcessor()
            : this(new G37SearchDAO(), new GatewayUserDAO(), new GatewayDataMerger(), new TorrotoIlogWSDataProvider())
        {
        }

        /// <summary>
        /// The DAO alone decides which rows and how many come back. The merger then sets Dealer on
        /// every row, using a placeholder when there is no usable name.
        /// </summary>
        public List<G37ResultModel> GetLatestSubmissions(int noOfRecords)
        {
            var results = _g37SearchDao.GetLatestSubmissions(noOfRecords);
            _gatewayDataMerger.MergeOrganizationName(results, i => i.MSRBID, (i, n) => i.Dealer = n);

            return results;
        }

        /// <summary>
        /// Filtering is done entirely by the DAO from the model. Dealer names are merged the same
        /// way as in GetLatestSubmissions.
        /// </summary>
        public List<G37ResultModel> Search(G37SearchModel model)
        {
            var results = _g37SearchDao.Search(model);
            _gatewayDataMerger.MergeOrganizationName(results, i => i.MSRBID, (i, n) => i.Dealer = n);

            return results;
        }

        /// <summary>
        /// Example: the provider returns A (ID 1) and B (ID 2), and only ID 1 has submissions, so
        /// results = [A/1]. Aliases (1,"X"), (1,"Y") and (3,"Z") give A/1/X, then a new row 1/Y and
        /// a new row 3/Z, whose org names come from the gateway. The list is sorted by org name,
        /// then alias.
        /// </summary>
        public List<G37IterativeSearchResult> IterativeDealerSearch(string partialName)
        {
            try
            {
                var orgNameMatches = CallIterativeDealerSearch(partialName);
                // Every matched ID is sent in one call, and the returned collection is then tested
                // with Contains for each match.
                var orgNameMatchesWithG37Subm = _g37SearchDao.GetTorrotoIdsThatHaveG37Submissions(orgNameMatches.Select(i => i.TorrotoId).ToList());

                // Only organization-name matches whose TorrotoId has at least one G37 submission
                // are kept; the others are dropped before alias matches are merged in.
                var results = orgNameMatches.Where(i => orgNameMatchesWithG37Subm.Contains(i.TorrotoId)) // filter org names that have g37 submissions
                    .Select(i => new G37IterativeSearchResult {TorrotoId = i.TorrotoId, OrgName = i.OrganizationName}).ToList();

                // Alias matches are taken as the DAO returns them and are not checked against the
                // submission filter applied above.
                var aliasMatches = _g37SearchDao.IterativeDealerAliasSearch(partialName);

                //Add to results or merge alias name with org match
                var needOrgNames = new List<G37IterativeSearchResult>();
                aliasMatches.ForEach(am =>
                {
                    // An alias attaches to the first org-name result for the same TorrotoId that
                    // has no alias yet. A second alias for that ID becomes its own row, and that
                    // row's name comes from the gateway.
                    var existingResult = results.FirstOrDefault(i => i.TorrotoId == am.TorrotoId && string.IsNullOrEmpty(i.AliasName));
                    if (existingResult != null)
                    {
                        // Only alias name
                        existingResult.AliasName = am.AliasName;
                    }
                    else
                    {
                        // Has no org name
                        var newResult = new G37IterativeSearchResult {TorrotoId = am.TorrotoId, AliasName = am.AliasName};
                        results.Add(newResult);
                        needOrgNames.Add(newResult);
                    }
                });

                // Only the rows created from aliases are sent to the gateway. Rows from
                // organization matches keep the name the provider returned.
                _gatewayDataMerger.MergeOrganizationName(needOrgNames, i => i.TorrotoId, (i, n) => i.OrgName = n);

                return results.OrderBy(i => i.OrgName).ThenBy(i => i.AliasName).ToList();
            }
            catch (Exception ex)
            {
                LogManager
                    .GetLogger("Exception").Error("G37SearchProcessor.IterativeDealerSearch", ex);
                return new List<G37IterativeSearchResult>();
            }
        }

        /// <summary>
        /// Keeps only the ID and organization name from each provider result. ToList enumerates the
        /// provider's sequence once.
        /// </summary>
        private List<G37Organization> CallIterativeDealerSearch(string partialName)
        {
            return _torrotoIlogWsDataProvider.IterativeDealerMASearch(partialName).Select(i => new G37Organization
            {
                TorrotoId = i.TorrotoId,
                OrganizationName = i.OrganizationName
            }).ToList();
        }

        /// <summary>
        /// Submissions come from the DAO for the IDs the provider matched. Alias rows are added
        /// only for MSRBIDs not already present, and since results grows as they are added, only
        /// the first alias row per new MSRBID is kept. Output is newest DateReceived first, then by
        /// MSRBID.
        /// </summary>
        public List<G37ResultModel> SearchDealers(G37SearchModel model)
        {
            try
            {
                var orgNameMatches = CallDealerSearch(model);
                var results = _g37SearchDao.DealerSearchWithTorrotoIds(model, orgNameMatches.Select(i => i.TorrotoId).ToList());

                // Each row takes the first provider name whose ID equals its MSRBID. With no such
                // match Dealer stays null, because these rows never go through the gateway merge.
                results.ForEach(r => r.Dealer = orgNameMatches.Where(i => i.TorrotoId == r.MSRBID).Select(i => i.OrganizationName).FirstOrDefault());

                var needOrgNames = new List<G37ResultModel>();
                var aliasResults = _g37SearchDao.DealerSearchWithAlias(model);
                aliasResults.ForEach(ar =>
                {
                    // Checking results, which now includes added alias rows, is what makes later
                    // alias rows with an already-seen MSRBID get dropped.
                    if (!results.Exists(r => r.MSRBID == ar.MSRBID))
                    {
                        results.Add(ar);
                        needOrgNames.Add(ar);
                    }
                });

                _gatewayDataMerger.MergeOrganizationName(needOrgNames, i => i.MSRBID, (i, n) => i.Dealer = n);

                return results.OrderByDescending(i => i.DateReceived).ThenBy(i => i.MSRBID).ToList();
            }
            catch (Exception ex)
            {
                LogManager
                    .GetLogger("Exception").Error("G37SearchProcessor.SearchDealers", ex);
                return new List<G37ResultModel>();
            }
        }

        /// <summary>
        /// The search uses both the entered and the selected dealer ID from the model. The
        /// provider's Name field becomes OrganizationName.
        /// </summary>
        private List<G37Organization> CallDealerSearch(G37SearchModel model)
        {
            return _torrotoIlogWsDataProvider.DealerMASearch(model.EnteredDealerTorrotoId, model.SelectedDealerTorrotoId)
                .Select(i => new G37Organization()
                {
                    TorrotoId = i.TorrotoId,
                    OrganizationName = i.Name
                }).ToList();
        }
    }
}
