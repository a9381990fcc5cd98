/*
 * Declares two lookup contracts with no implementation here. One returns Issue objects by CUSIP,
 * issue id or hash id, or lists issues from search criteria. The other returns new issue calendar
 * series. Callers depend on these interfaces rather than on concrete builders.
 */
using NorroRen.BusinessModel.Model;
using NorroRen.BusinessModel.Model.PreSale;
using NorroRen.BusinessModel.Model.Search;
using NorroRen.BusinessModel.Model.UserManagement;
using Emma.Common;
using NorroRen.Business.DataAccess.DAO;
using System.Collections.Generic;
using SecurityMaster.Contracts.Nic;

namespace NorroRen.Business.DataAccess.Domain
{
    public interface IIssueDetailBuilder
    {
        Issue GetIssueDetailsByCusip9(string cusip);
        Issue GetRollupIssueByCusip9(string cusip);
        Issue GetIssueDetailByIssueIdOrIssueHashId(string id);
        Issue GetIssueDetailByIssueIdWithPartialSecurityMasterData(string id);
        string GetShortestSecurityDescFromAnyCusip(Issue issue);
        /// <summary>
        /// Overload of the one-argument lookup that adds a flag controlling whether submitter
        /// securities are loaded with the issue.
        /// </summary>
        Issue GetIssueDetailByIssueIdOrIssueHashId(string id, bool loadSubmitterSecurities);
        List<Issue> GetAllNewIssues(SearchCriteriaFormBase criteria);
        List<Issue> GetOSIssuesByDateRange(SearchCriteriaFormBase criteria);
        List<Issue> GetARIssuesByDateRange(SearchCriteriaFormBase criteria);
        List<PreSaleCatalog> GetPSIssuesByDateRangeMVC(PreSaleSearchCriteriaForm criteria);
        /// <summary>
        /// Both populate methods return nothing, so any result must appear on the Issue passed in.
        /// </summary>
        void PopulateSubmitterSecuritiesFromSubmissionOnly(Issue issue);
        void PopulateSubmitterSecuritiesForSubmittedIssue(Issue issue);
    }

    public interface INewIssueCalendarBuilder
    {
        NewIssueCalendarSeriesResponse GetNewIssueUpcomingCompetitiveInformation();
        NewIssueCalendarSeriesResponse GetNewIssueUpcomingNegotiatedInformation();
        NewIssueCalendarSeriesResponse GetNewIssueRecentlySoldInformation();
    }
}
