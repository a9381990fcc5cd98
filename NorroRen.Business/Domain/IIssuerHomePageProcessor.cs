/*
 * Gathers issuer home page data. Most lookups take an id and a type string and return one section
 * of the page, such as contact, URLs, issues, trades, OS, financial, event and ABS CDs, refundings
 * and PS documents. Other methods find home page issuers by cusip9, cusip6, issue or submission.
 * GetIssuerHomepagesByC9 has the same signature on ISecurityDetailsCommon.
 */
using NorroRen.Business.DataAccess.DTO;
using NorroRen.BusinessModel.Model.Search;
using System;
using System.Collections.Generic;

namespace NorroRen.Business.Domain
{
    public interface IIssuerHomePageProcessor
    {
        List<StateIssuer> GetStateIssuers(string state);

        IssuerContact GetIssuerContact(string id, string type);

        List<IssuerUrl> GetIssuerUrls(string id, string type);

        List<IssuerIssue> GetIssues(string id, string type);

        /// <summary>
        /// Both date bounds are nullable DateTime values, unlike the other lookups, which take only
        /// id and type.
        /// </summary>
        TradeResults GetTrades(string id, string type, DateTime? fromDate, DateTime? toDate);

        List<IssuerDocument> GetOS(string id, string type);

        string GetCommonStateName(string state);

        List<IssuerDocument> GetFinancialCDs(string id, string type);

        List<IssuerDocument> GetEventCDs(string id, string type);

        /// <summary>
        /// These two counts take no id or type, so their value cannot vary by issuer.
        /// </summary>
        int NumberOfTradeDays();

        int NumberOfCDDays();

        List<IssuerRefunding> GetRefundings(string id, string type);

        List<IssuerPresale> GetPS(string id, string type);

        List<IHomeIssuer> GetIssuerHomepagesByC9(string cusip9);

        List<IHomeIssuer> GetIssuerHomepagesByIssue(string issueHash, string issueId, string transactionId);

        List<IssuerDocument> GetABSCDs(string id, string type);

        bool HasABSCds(string id, string type);

        List<IHomeIssuer> GetIssuerHomepagesByCusip6(string cusip6);
        List<IHomeIssuer> GetIssuerHomepagesBySubm(string submissionId);

        /// <summary>
        /// Takes only an id, whereas GetIssuerContact also needs a type.
        /// </summary>
        bool IssuerContactExists(string id);
        List<IssuerUrl> GetIssuerUrlsByCusip9(string cusip9);
    }
}
