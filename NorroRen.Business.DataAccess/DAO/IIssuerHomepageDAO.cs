/*
 * Declares the reads behind issuer homepage data. Ten members key on an id and type pair, giving
 * issues, trades in a date window, last trade date, official statements, refundings and continuing
 * disclosure documents. Others take a homepage or group id, a state, a torroto id, or CUSIP, issue
 * and submission identifiers to find homepages.
 */
using NorroRen.BusinessModel.Model;
using System;
using System.Collections.Generic;
using NorroRen.BusinessModel.Model.Search;
using NorroRen.Business.DataAccess.DTO;

namespace NorroRen.Business.DataAccess.DAO
{
    public interface IIssuerHomePageDAO
    {
        List<StateIssuer> GetStateIssuers(string state);
        IssuerContact GetIssuerContact(string issuerHomePageId);
        List<IssuerUrl> GetIssuerUrls(string issuerHomePageId);
        IssuerContact GetIHomeIssuer(string groupId);
        string GetCommonStateName(string state);
        List<IssuerIssue> GetIssues(string id, string type);
        List<SearchResultTrade> GetTrades(string id, string type, DateTime fromDate, DateTime toDate);
        /// <summary>
        /// Returns DateTime?, so callers must handle a null result.
        /// </summary>
        DateTime? GetIssuerLastTradeDate(string id, string type);
        List<IssuerDocument> GetIssuerOS(string id, string type);
        /// <summary>
        /// The continuing disclosure reads take a decimal numDays window instead of explicit dates.
        /// </summary>
        List<IssuerDocument> GetIssuerCDsFinancial(string id, string type, decimal numDays);
        List<IssuerDocument> GetIssuerCDsEvent(string id, string type, decimal numDays);
        List<IssuerRefunding> GetIssuerRefundings(string id, string type);
        List<IssuerPresale> GetPS(string torrotoId);
        List<IHomeIssuer> GetIssuerHomepagesByC9(string cusip9);
        List<IHomeIssuer> GetIssuerHomepagesByIssue(string issueHash, string issueId, string transactionId);
        List<IssuerDocument> GetIssuerCDsABS(string id, string type, decimal numDays);
        bool HasIssuerCDsABS(string id, string type, decimal numDays);
        /// <summary>
        /// Returns a map from string keys to flags instead of the single bool that HasIssuerCDsABS
        /// gives.
        /// </summary>
        Dictionary<string, bool> HasIssuerCDsABSBLD(string id, string type, decimal numDays);

        List<IHomeIssuer> GetIssuerHomepagesByC6(string cusip6);
        List<IHomeIssuer> GetIssuerHomepagesBySubm(string submissionId);

        List<IssuerUrl> GetIssuerUrlsByCusip9(string cusip9);
    }
}
