/*
 * Builds pre-sale listings and a state dropdown for market activity pages. Pre-sale searches go
 * through the issue detail builder, either with a caller's criteria form or with one built from a
 * named time period. Both paths share MapPreSaleModelItems, which turns catalog rows into view
 * items whose links depend on where each submission came from.
 */
using NorroRen.Business.DataAccess.DAO;
using NorroRen.Business.DataAccess.Domain;
using NorroRen.Business.Utility;
using NorroRen.BusinessModel.Model.PreSale;
using NorroRen.BusinessModel.Model.Search;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Web.Mvc;

namespace NorroRen.Business.Domain
{
    public class MarketActivityProcessor : IMarketActivityProcessor
    {
        IStateDao _stateDao;
        IPreSaleSubmissionDao _preSaleSubmissionDao;
        IIssueDetailBuilder _issueDetailBuilder;

        [ExcludeFromCodeCoverage]
        public MarketActivityProcessor() : this(new StateDAO(), new PreSaleSubmissionDAO(), new IssueDetailBuilder()) { }

        /// <summary>
        /// The parameterless constructor passes concrete DAO and builder instances here; tests can
        /// supply their own.
        /// </summary>
        public MarketActivityProcessor(IStateDao stateDao, IPreSaleSubmissionDao preSaleSubmissionDao, IIssueDetailBuilder issueDeatilBuilder) {
            this._stateDao = stateDao;
            this._preSaleSubmissionDao = preSaleSubmissionDao;
            _issueDetailBuilder = issueDeatilBuilder;
        }

        /// <summary>
        /// A null, unknown or misspelled period name does not throw; Enum.TryParse fails and the
        /// search falls back to LastYear.
        /// </summary>
        public List<PreSaleModelItem> GetPSIssuesByDateRange(string timePeriod = "LastYear")
        {

            TimePeriod parsedTimePeriod;
            if (!Enum.TryParse(timePeriod, out parsedTimePeriod))
            {
                parsedTimePeriod = TimePeriod.LastYear;
            }
            
            var calculatedRange = TimePeriodUtil.GetRangeForTimePeriod(parsedTimePeriod);


            // The end bound is one day before the range's EndDate, so a range ending on the 10th
            // searches postings dated through the 9th. Both bounds go to the builder as strings.
            var searchCriteria = new PreSaleSearchCriteriaForm()
            {
                PostingDateBeginString = calculatedRange.BeginDate.ToString(),
                PostingDateEndString = calculatedRange.EndDate.Value.AddDays(-1).ToString()
            };

            var issues = _issueDetailBuilder.GetPSIssuesByDateRangeMVC(searchCriteria);
            return MapPreSaleModelItems(issues);
        }

        public List<PreSaleModelItem> PSSearch(PreSaleSearchCriteriaForm criteria)
        {
            var issues = _issueDetailBuilder.GetPSIssuesByDateRangeMVC(criteria);
            return MapPreSaleModelItems(issues);
        }

        /// <summary>
        /// Rows whose SubmissionSource is "ISSUER_PRESALE" link to the pre-sale submission pages by
        /// SubmissionId, and the preview link also carries DocumentId and TransactionId. Any other
        /// source sends all three URLs to the issue details page by IssueId; for example, IssueId
        /// 42 gives "IssueView/Details/42".
        /// </summary>
        public static List<PreSaleModelItem> MapPreSaleModelItems(List<PreSaleCatalog> issues)
        {
            return issues.Select(i =>
                    new PreSaleModelItem
                    {
                        PostingDateTime = i.PostingDateTime,   //Posting
                        IssuerName = i.IssuerName,   //Issuer
                        State = i.State,    //State
                        IssueDescription = i.IssueDesc, //Issue Description
                        IssueDescriptionUrl = i.SubmissionSource == "ISSUER_PRESALE" ? string.Format("PreSaleView/PreSaleSubmissionDetails.aspx?id={0}", i.SubmissionId) : string.Format("IssueView/Details/{0}", i.IssueId),
                        DatedDate = i.DatedDate,    //Dated Date
                        PreSaleAvailableUrl = i.SubmissionSource == "ISSUER_PRESALE" ? string.Format("PreSaleView/PreSaleSubmissionDetails.aspx?id={0}", i.SubmissionId) : string.Format("IssueView/Details/{0}", i.IssueId),
                        PreSalePreviewUrl = i.SubmissionSource == "ISSUER_PRESALE" ? string.Format("PreSalePreview/PreSalePreview.aspx?documentId={0}&transactionId={1}", i.DocumentId, i.TransactionId) : string.Format("IssueView/Details/{0}", i.IssueId)
                    }
                    ).ToList();
        }


        /// <summary>
        /// Each state string is used as both text and value, and the empty item inserted at index 0
        /// becomes the first option.
        /// </summary>
        public List<SelectListItem> GetStateList()
        {
            var list = _stateDao.GetEmmaStateList().Select(i => new SelectListItem() { Text = i, Value = i }).ToList();
            list.Insert(0, new SelectListItem() { Text = "", Value = "" });
            return list;
        }




    }
}
