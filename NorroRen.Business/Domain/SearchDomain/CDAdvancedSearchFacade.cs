/*
 * Runs the continuing disclosure advanced search and builds the drop-down lists for its form.
 * ExecuteCDSearch validates the criteria first and queries only if they pass. It then picks a
 * data-access query from the criteria in GetCdInformation, merges confirmation flags for non-FR
 * rows, and maps category codes to short text. The result is wrapped in a CDSearchResult. The
 * facade keeps per-search state in fields, so each search overwrites the criteria and category map
 * from the previous one. CDSearchResult and IssueSearchResult hold a result list together with its
 * record count.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Web.Mvc;
using NorroRen.BusinessModel.Model;
using NorroRen.BusinessModel.Model.Search;
using NorroRen.Business.DataAccess.DAO;
using NorroRen.Business.DataAccess.TextMappers;
using NorroRen.Business.Domain.RegulatoryEvent;
using NorroRen.Business.Utility;
using NorroRen.Business.Validation;
using GatewayContracts.EmmaAccountWS.Model;

namespace NorroRen.Business.Domain.SearchDomain
{
    public class CDAdvancedSearchFacade
        : ICDAdvancedSearchFacade
    {
        private readonly IRecentCDDAO _recentCdDao;
        private readonly IGatewayDataMerger _gatewayDataMerger;
        /// <summary>
        /// Replaced by ExecuteCDSearch on every call, so the form given to the constructor is used
        /// only until the first search.
        /// </summary>
        private CDSearchCriteriaForm _criteriaForm;
        /// <summary>
        /// Reloaded from ContinuingDisclosureSubmissionBuilder on every search, so the map passed
        /// to the constructor is never read by ExecuteCDSearch.
        /// </summary>
        private Dictionary<string, SortedList<string, string>> _disclosureCategoryMap;
        /// <summary>
        /// Stateful: IsCDValid and ValidationMessages report whatever the last ValidateCD call
        /// left, so they are meaningful only after a search has run.
        /// </summary>
        private CDSearchValidator _validator;

        public CDAdvancedSearchFacade(IRecentCDDAO recentCdDao, IGatewayDataMerger gatewayDataMerger,
            CDSearchCriteriaForm criteriaForm, CDSearchValidator validator, Dictionary<string, SortedList<string, string>> disclosureCategoryMap)
        {
            _recentCdDao = recentCdDao;
            _gatewayDataMerger = gatewayDataMerger;
            _criteriaForm = criteriaForm;
            _disclosureCategoryMap = disclosureCategoryMap;
            _validator = validator;
        }

        /// <summary>
        /// Wires the concrete DAO, merger, validator and an empty category map, for callers that do
        /// not inject dependencies.
        /// </summary>
        [ExcludeFromCodeCoverage]
        public CDAdvancedSearchFacade()
            : this(new RecentCDDAO(), new GatewayDataMerger(), new CDSearchCriteriaForm(), 
            new CDSearchValidator(), new Dictionary<string, SortedList<string, string>>())
        {
        }

        public bool IsCDValid
        {
            get { return _validator.IsValid; }
        }

        public IList<string> ValidationMessages
        {
            get { return _validator.ValidationMessages; }
        }

        public ISearchResult<RecentCDInformation> ExecuteCDSearch(CDSearchCriteriaForm criteriaForm, bool isUpLevelBrowser)
        {
            _criteriaForm = criteriaForm;
            // Validation must run before the IsCDValid check below, because that property only
            // reads the validator's stored outcome.
            _validator.ValidateCD(_criteriaForm);
            //initialize return
            List<RecentCDInformation> list = new List<RecentCDInformation>();
            _disclosureCategoryMap = new ContinuingDisclosureSubmissionBuilder().GetAllDisclosureCategories();
            if (IsCDValid)
            {
                bool mergeConfirmationStatus;
                list = GetCdInformation(criteriaForm, out mergeConfirmationStatus);
                if (mergeConfirmationStatus)
                {
                    // Only rows with a non-empty UserTorrotoId are handed to the merger, which
                    // writes each row's ConfirmationFlag through the setter lambda; rows without
                    // an id keep their existing flag.
                    var listToMerge = list.Where(i => !string.IsNullOrEmpty(i.UserTorrotoId)).ToList();

                    _gatewayDataMerger.MergeConfirmationStatus(listToMerge, i => i.UserTorrotoId, (i, b) => i.ConfirmationFlag = b);
                }

                foreach (var cd in list)
                {
                    // Only rows whose SecondaryMarketType is exactly "CD" get their category code
                    // rewritten to short text; other market types pass through unchanged.
                    if (_disclosureCategoryMap != null && cd.SecondaryMarketType == "CD")
                    {
                        ContinuingDisclosureTextMapper.MapDisclosureCategoryCodeToShortString(cd, _disclosureCategoryMap);
                    }
                }
                // The total comes from the first row's RecordCount rather than the list length.
                // For example, a page of 50 rows whose first row carries 250 reports 250. An empty
                // list reports 0.
                return new CDSearchResult(list, list.Count > 0 ? list[0].RecordCount : 0);
            }
            // Invalid criteria skip every query and return an empty list with a count of 0; the
            // reasons stay available in ValidationMessages.
            return new CDSearchResult(list, 0);
        }

        /// <summary>
        /// mergeConfirmationStatus tells ExecuteCDSearch whether confirmation flags should be
        /// merged: false for FR searches, true otherwise.
        /// </summary>
        public List<RecentCDInformation> GetCdInformation(CDSearchCriteriaForm criteriaForm, out bool mergeConfirmationStatus)
        {
            List<RecentCDInformation> result;
            // FR searches choose only between issuer name and dates only; IssueDescription, CUSIP
            // and State play no part in picking their query.
            if (criteriaForm.DisclosureType == "FR")
            {
                result = !string.IsNullOrEmpty(criteriaForm.IssuerName)
                            ? _recentCdDao.GetFRSByIssuerName(criteriaForm)
                            : _recentCdDao.GetFRSByDatesOnly(criteriaForm);

                mergeConfirmationStatus = false;
            }
            else
            {
                // The checks run in priority order. When both IssuerName and CUSIP are filled, the
                // issuer-name/description query runs and CUSIP does not affect the choice. Dates
                // only is used when none of the four fields is set.
                if (!string.IsNullOrEmpty(criteriaForm.IssuerName) ||
                    !string.IsNullOrEmpty(criteriaForm.IssueDescription))
                {
                    result = GetCDsByIssuerNameOrIssueDescription(criteriaForm);
                }
                else if (!string.IsNullOrEmpty(criteriaForm.CUSIP) || !string.IsNullOrEmpty(criteriaForm.State))
                {
                    result = _recentCdDao.GetCDsByDatesAndCusipOrState(criteriaForm);
                }
                else
                {
                    result = _recentCdDao.GetCDSByDatesOnly(criteriaForm);
                }

                mergeConfirmationStatus = true;
            }
            return result;
        }

        public List<RecentCDInformation> GetCDsByIssuerNameOrIssueDescription(CDSearchCriteriaForm criteriaForm)
        {
            var result = _recentCdDao.GetCDsByIssuerNameOrIssueDescription(criteriaForm);
            return result;
        }

        public List<SelectListItem> GetSearchTypeList()
        {
            // Each mapper entry's key becomes the visible text and its value the submitted value.
            var documentSearchTypes =
                ContinuingDisclosureTextMapper.GetStringsForCDTypeSearch()
                .Select(i => new SelectListItem { Text = i.Key, Value = i.Value })
                .ToList();

            // The blank-valued entry at index 0 submits an empty search type, which
            // GetSearchCategoriesList treats as no type.
            documentSearchTypes.Insert(0, new SelectListItem { Text = "Show All Document Filings", Value = "" });
            return documentSearchTypes;
        }

        public List<SelectListItem> GetSecurityTypeList()
        {
            // Inserting at the current end makes the indices match the order of seven fixed
            // entries: a blank "all" option followed by six security-type codes, each displayed
            // through CDSearchSecurityTypeDisplayValue.
            var list = new List<SelectListItem>();
            list.Insert(0, new SelectListItem { Text = "Show All Security Types", Value = "" });
            list.Insert(1, new SelectListItem { Text = CDSearchCriteriaForm.CDSearchSecurityTypeDisplayValue("CUSIP9"), Value = "CUSIP9" });
            list.Insert(2, new SelectListItem { Text = CDSearchCriteriaForm.CDSearchSecurityTypeDisplayValue("CUSIP6"), Value = "CUSIP6" });
            list.Insert(3, new SelectListItem { Text = CDSearchCriteriaForm.CDSearchSecurityTypeDisplayValue("NO_ASSOCIATED_SECURITY"), Value = "NO_ASSOCIATED_SECURITY" });
            list.Insert(4, new SelectListItem { Text = CDSearchCriteriaForm.CDSearchSecurityTypeDisplayValue("NONCUSIP"), Value = "NONCUSIP" });
            list.Insert(5, new SelectListItem { Text = CDSearchCriteriaForm.CDSearchSecurityTypeDisplayValue("529"), Value = "529" });
            list.Insert(6, new SelectListItem { Text = CDSearchCriteriaForm.CDSearchSecurityTypeDisplayValue("OTHERMFS"), Value = "OTHERMFS" });

            return list;
        }

        public List<SelectListItem> GetSearchCategoriesList(string searchType)
        {
            SortedList<string, string> fullCategoryTable = new SortedList<string, string>();
            Dictionary<string, SortedList<string, string>> availableCategories;

            // Get all available disclosure categories based on search type or through FR status
            if (searchType == "FR")
            {
                // FR uses its own category table instead of looking "FR" up in the
                // available-categories map.
                fullCategoryTable = ContinuingDisclosureTextMapper.GetFRCategoriesForSearch();
            }
            else
            {
                availableCategories = ContinuingDisclosureSubmissionBuilder.GetAvailableDisclosureCategories();
                // A null or empty search type leaves the table empty, so only the "Show All
                // Categories" entry is returned. A non-empty type missing from the dictionary
                // makes the indexer throw KeyNotFoundException.
                if (!string.IsNullOrEmpty(searchType))
                    fullCategoryTable = availableCategories[searchType];
            }

            var categoryTypes = fullCategoryTable
                .Select(i => new SelectListItem { Text = i.Key, Value = i.Value })
                .ToList();

            categoryTypes.Insert(0, new SelectListItem { Text = "Show All Categories", Value = "" });
            return categoryTypes;
        }
    }
}

namespace NorroRen.Business.Domain.SearchDomain
{
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using Business.DataAccess.DAO;
    using Business.DataAccess.TextMappers;
    using Business.Domain.RegulatoryEvent;
    using Business.Utility;

    using Business.Validation;
    using BusinessModel.Model;
    using BusinessModel.Model.Search;
    using GatewayContracts.EmmaAccountWS.Model;
    using Newtonsoft.Json;

    /// <summary>
    /// The continuing disclosure search result.
    /// </summary>
    public class CDSearchResult : ISearchResult<RecentCDInformation>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CDSearchResult"/> class.
        /// </summary>
        /// <param name="results">
        /// The results.
        /// </param>
        /// <param name="recordCount">
        /// The record count.
        /// </param>
        public CDSearchResult(IList<RecentCDInformation> results, int recordCount)
        {
            SearchResults = results;
            RecordCount = recordCount;
        }

        /// <summary>
        /// Always false, and JsonIgnore keeps it out of Newtonsoft JSON output, so serialized
        /// results carry only SearchResults and RecordCount.
        /// </summary>
        [JsonIgnore]
        public bool Redirect
        {
            get
            {
                return false;
            }

        }

        /// <summary>
        /// Gets or sets the search results.
        /// </summary>
        public IList<RecentCDInformation> SearchResults { get; set; }

        /// <summary>
        /// Gets or sets the record count.
        /// </summary>
        public int RecordCount { get; set; }
    }
}

namespace NorroRen.Business.Domain.SearchDomain
{
    using System.Collections.Generic;
    using BusinessModel.Model;

    /// <summary>
    /// The issue advanced search result.
    /// </summary>
    public class IssueSearchResult
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="IssueSearchResult"/> class.
        /// </summary>
        /// <param name="results">
        /// The results.
        /// </param>
        /// <param name="recordCount">
        /// The record count.
        /// </param>
        public IssueSearchResult(IList<Issue> results, int recordCount)
        {
            SearchResults = results;
            RecordCount = recordCount;
        }

        /// <summary>
        /// Gets or sets the search results.
        /// </summary>
        public IList<Issue> SearchResults { get; set; }

        /// <summary>
        /// Gets or sets the record count.
        /// </summary>
        public int RecordCount { get; set; }
    }
}
