/*
 * Assembles continuing disclosure submissions for display and builds the issuer, issue and
 * security trees used to pick CUSIPs. A submission is filled in steps: the injected DAO supplies
 * the base record, then disclosure options with their subcategories, the issuer tree, documents
 * with their files, contacts and issues are attached by submission or transaction id. Issuer trees
 * group securities by the first six characters of Cusip9, look up one issuer per prefix, and map
 * that prefix's security-issue rows into issues whose securities are marked selected by matching
 * the first eight characters. Selected CUSIPs with no matching security land in one generated
 * issue flagged IssueNotFound. Disclosure category lists become a map, per type, of short texts
 * sorted to their codes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NorroRen.Business.DataAccess.DAO;
using NorroRen.BusinessModel.Model;

namespace NorroRen.Business.Domain.RegulatoryEvent
{

    public class ContinuingDisclosureSubmissionBuilder : IContinuingDisclosureSubmissionBuilder
    {

        /// <summary>
        /// Used only for the base submission lookup in both load paths; every other load goes
        /// through static calls or DAOs created on the spot.
        /// </summary>
        private readonly IContinuingDisclosureSubmissionDAO _cdSubmissionDao;

        public ContinuingDisclosureSubmissionBuilder(IContinuingDisclosureSubmissionDAO cdSubmissionDao)
        {
            _cdSubmissionDao = cdSubmissionDao;
        }

        /// <summary>
        /// Wires the concrete ContinuingDisclosureSubmissionDAO; the static lookup below builds its
        /// builder through this constructor.
        /// </summary>
        public ContinuingDisclosureSubmissionBuilder()
            : this(new ContinuingDisclosureSubmissionDAO())
        {
        }

        /// <summary>
        /// Returns null when the verification lookup finds nothing for the pair of ids, or when the
        /// submission record itself is missing; the load runs on a builder with the default DAO,
        /// not on any injected one.
        /// </summary>
        public static ContinuingDisclosureSubmission GetContinuingDisclosureSubmissionBySubmissionIdAndTorrotoId(string submissionId, string torrotoId)
        {
            ContinuingDisclosureSubmission cdSub = null;
            if (SubmissionDAO.VerifySubmissionBySubmissionIdAndTorrotoId(submissionId, torrotoId) != null)
            {
                cdSub = new ContinuingDisclosureSubmissionBuilder().GetSubmissionBySubmissionId(submissionId);
            }
            return cdSub;
        }

        /// <summary>
        /// Returns null when the base record is missing. Otherwise DisclosureOptions must be
        /// assigned before AddCdSubcategories, because that call fills subcategories into that same
        /// list in place.
        /// </summary>
        public ContinuingDisclosureSubmission GetSubmissionBySubmissionId(string submissionId)
        {
            var cdSubmission = _cdSubmissionDao.GetSubmissionBySubmissionId(submissionId);
            if (cdSubmission != null)
            {
                cdSubmission.DisclosureOptions = ContinuingDisclosureSubmissionDAO.GetContinuingDisclosureData(submissionId);
                // Options come by submission id, while their subcategories are looked up by the
                // record's transaction id.
                AddCdSubcategories(cdSubmission.TransactionId, cdSubmission.DisclosureOptions);
                // The issuer tree is built here from the submission's own CUSIPs, while the public
                // portal path asks CDSubmissionLoader by transaction id.
                cdSubmission.Issuers = GetIssuerTree(submissionId);
                cdSubmission.Documents = GetDocuments(cdSubmission.TransactionId);

                // One contact DAO serves both the submitter record from the transaction table and
                // the contact list searched for the issuer and obligor.
                var submissionContactDao = new SubmissionContactDAO();
                cdSubmission.SubmitterContact = submissionContactDao.GetSubmitterContactRecordFromTransactionTable(cdSubmission.TransactionId);
                var submissionContacts = submissionContactDao.GetSubmissionContacts(cdSubmission.TransactionId);

                // Each contact is the first of its type in the list, or null when no contact has
                // that type.
                cdSubmission.IssuerContact = FindContact(submissionContacts, ContactType.Issuer);
                cdSubmission.ObligorContact = FindContact(submissionContacts, ContactType.Obligor);
                // Issues are appended to the list already on the returned submission rather than
                // replacing it.
                cdSubmission.Issues.AddRange(new SubmissionDAO().GetSubmissionIssuesByTransactionId(cdSubmission.TransactionId));
            }
            return cdSubmission;
        }

        /// <summary>
        /// One subcategory query serves every option: each option keeps the rows whose
        /// DisclosureCategoryCode equals its subtype mapped to its database string, so an option
        /// with no matching rows gets an empty list. The data list must not be null.
        /// </summary>
        public static void AddCdSubcategories(string transactionId, List<ContinuingDisclosureData> data)
        {
            var subCategories = ContinuingDisclosureSubmissionDAO.GetCdSubcategories(transactionId);
            data.ForEach(i => i.CdSubcategories = subCategories.Where(s => s.DisclosureCategoryCode == Business.DataAccess.TextMappers.ContinuingDisclosureTextMapper.MapEnumValueToDatabaseString(i.DisclosureSubType)).ToList());
            // Runs after the first pass, so CdSubcategories is already a list on every item; codes
            // keep the order of those rows.
            data.ForEach(i => i.CdSubcategoryCodes = i.CdSubcategories.Select(s => s.SubcategoryCode).ToList());
        }

        /// <summary>
        /// Follows the same steps and order as GetSubmissionBySubmissionId, except that issuers
        /// come from CDSubmissionLoader keyed by transaction id.
        /// </summary>
        public ContinuingDisclosureSubmission PublicPortalGetSubmissionBySubmissionId(string submissionId)
        {
            ContinuingDisclosureSubmission cdSubmission = _cdSubmissionDao.GetSubmissionBySubmissionId(submissionId);
            if (cdSubmission != null)
            {
                cdSubmission.DisclosureOptions = ContinuingDisclosureSubmissionDAO.GetContinuingDisclosureData(submissionId);
                AddCdSubcategories(cdSubmission.TransactionId, cdSubmission.DisclosureOptions);
                cdSubmission.Issuers = new CDSubmissionLoader().GetIssuerTree(cdSubmission.TransactionId);
                cdSubmission.Documents = GetDocuments(cdSubmission.TransactionId);

                var submissionContactDao = new SubmissionContactDAO();
                cdSubmission.SubmitterContact = submissionContactDao.GetSubmitterContactRecordFromTransactionTable(cdSubmission.TransactionId);

                var submissionContacts = submissionContactDao.GetSubmissionContacts(cdSubmission.TransactionId);

                cdSubmission.IssuerContact = FindContact(submissionContacts, ContactType.Issuer);
                cdSubmission.ObligorContact = FindContact(submissionContacts, ContactType.Obligor);
                cdSubmission.Issues.AddRange(new SubmissionDAO().GetSubmissionIssuesByTransactionId(cdSubmission.TransactionId));
            }
            return cdSubmission;
        }

        public ContinuingDisclosureSubmission GetSubmissionBySubmissionIdForPublicPortal(string submissionId)
        {
            return PublicPortalGetSubmissionBySubmissionId(submissionId);
        }

        /// <summary>
        /// List.Find yields the first contact of the type, or null when none matches.
        /// </summary>
        private static SubmissionContact FindContact(List<SubmissionContact> contacts, ContactType contactType)
        {
            return contacts.Find(toMatch => toMatch.SubmissionContactType == contactType);
        }

        /// <summary>
        /// Makes one file lookup per document, each scoped by both the document id and the
        /// transaction id.
        /// </summary>
        private static List<Document> GetDocuments(string transactionId)
        {
            var documents = DocumentBuilder.GetDocumentsByTransactionId(transactionId);
            foreach (var document in documents)
            {
                document.SubmissionFiles = SubmissionFileDAO.GetAllFilesByDocumentIdAndTransactionId(document.DocumentId, transactionId);
            }
            return documents;
        }

        /// <summary>
        /// Works like GetIssuersFromCusip6List with loadIssues true. A prefix with no known issuer
        /// gets a placeholder Issuer holding only Cusip6, so every prefix yields exactly one entry.
        /// The CUSIP prefix step sorts uniqueSecurities in place.
        /// </summary>
        private static List<Issuer> GetIssuerTree(string submissionId)
        {
            var submissionDao = new ContinuingDisclosureSubmissionDAO();

            var includedSecurities = submissionDao.GetContinuingDisclosureCusipsBySubmissionId(submissionId);
            var uniqueSecurities = SubmitterSecurity.GetSubmitterSecurities(includedSecurities);

            var uniqueCusip6List = GetUniqueCusip6ListFromSecurities(uniqueSecurities);

            var issuers = new List<Issuer>();
            foreach (var cusip6 in uniqueCusip6List)
            {
                var issuerObj = IssuerDetailBuilder.GetIssuerByCusip6FromSubmissionIssueOrSecurityMaster(cusip6);

                if (issuerObj == null)
                {
                    issuerObj = new Issuer();
                    issuerObj.Cusip6 = cusip6;
                }

                issuerObj.IssueList = GetIssuesFromAssignedSecurityList(uniqueSecurities, cusip6);

                issuers.Add(issuerObj);
            }
            return issuers;
        }

        /// <summary>
        /// Null or empty input gives an empty list; loadIssues is false, so this path assigns no
        /// IssueList to the issuers.
        /// </summary>
        public List<Issuer> GetIssuersFromSecurityList(List<SubmitterSecurity> includedSecurities)
        {
            var issuerList = new List<Issuer>();

            if (includedSecurities != null && includedSecurities.Count > 0)
            {
                issuerList = GetSelectedIssuersFromCDSubmission(includedSecurities, false);
            }

            return issuerList;
        }

        /// <summary>
        /// Goes through the Security overload, which drops unselected securities and clears each
        /// kept issue's Securities list.
        /// </summary>
        public static List<Issue> GetIssuesByCusip6ForGroup(string cusip6, string groupID)
        {
            var existingSecurities = SecurityDAO.GetSecuritiesByCusip6ForGroup(cusip6, groupID);
            return GetIssuesFromAssignedSecurityList(existingSecurities, cusip6);
        }

        /// <summary>
        /// The returned list holds the same Issue objects, so the removal changes them for every
        /// holder. Example: an issue with X selected and Y not keeps only X when
        /// removeNotSelectedSecurities is true; an issue with nothing selected is dropped either
        /// way.
        /// </summary>
        private static List<Issue> FilterSelectedIssuesAndSecurities(List<Issue> issueList, bool removeNotSelectedSecurities)
        {
            var selectedIssues = issueList.FindAll(issueToMatch => issueToMatch.AreAnySecuritiesSelectedForContinuingDisclosure);
            if (removeNotSelectedSecurities)
            {
                foreach (var issue in selectedIssues)
                {
                    issue.SubmitterSecurities.RemoveAll(ssToMatch => !ssToMatch.SelectedForContinuingDisclosure);
                    issue.Securities.Clear();
                }
            }

            return selectedIssues;
        }

        public List<Issue> BuildIssueListByCusip6(string cusip6)
        {
            return GetIssueListByCusip6(cusip6);
        }

        /// <summary>
        /// Applies no selection marking: the full deduplicated tree for the prefix is returned.
        /// </summary>
        public static List<Issue> GetIssueListByCusip6(string cusip6)
        {
            var securities = SecurityDAO.GetSecurityIssueDTOsByCusip6(cusip6);

            return IssueSecurityTreeMapper.ToModel(ContinuingDisclosureSubmitterSecurityMapper.GetUniqueSecurityIssueDTOsFromSecurityIssueDTOList(securities));
        }

        /// <summary>
        /// Keeps at most one bucket per list: the first issue flagged IssueNotFound is reused, and
        /// a new one with a fresh Guid is made only when none exists. The security takes the
        /// bucket's IssueGuid and is preselected, so it survives FilterSelectedIssuesAndSecurities.
        /// </summary>
        private static void AddSecurityToUndefinedBucket(List<Issue> issues, Security security)
        {
            var undefinedBucket = issues.Find(issueToMatch => issueToMatch.IssueNotFound);
            if (undefinedBucket == null)
            {
                undefinedBucket = new Issue
                {
                    IssueNotFound = true,
                    IssueGuid = Guid.NewGuid().ToString(),
                };
                issues.Add(undefinedBucket);
            }

            var ss = new SubmitterSecurity(security)
            {
                IssueGuid = undefinedBucket.IssueGuid,
                SelectedForContinuingDisclosure = true
            };
            undefinedBucket.SubmitterSecurities.Add(ss);
        }


        /// <summary>
        /// Expects a non-null list; GetIssuersFromSecurityList screens out null before calling. The
        /// input list is sorted by Cusip9 in place as a side effect.
        /// </summary>
        public List<Issuer> GetSelectedIssuersFromCDSubmission(List<SubmitterSecurity> uniqueSecurities, bool loadIssues)
        {
            var issuerList = new List<Issuer>();
            if (uniqueSecurities.Count > 0)
            {
                var uniqueCusip6List = GetUniqueCusip6ListFromSecurities(uniqueSecurities);
                issuerList = GetIssuersFromCusip6List(uniqueCusip6List, uniqueSecurities, loadIssues);
            }

            return issuerList;
        }

        /// <summary>
        /// Sorts the caller's list in place by Cusip9, which groups equal six-character prefixes,
        /// so a prefix is added only when it differs from the previous one. Example: 654321CD2,
        /// 123456AB1, 123456XY9 sort to 123456AB1, 123456XY9, 654321CD2 and give 123456 then
        /// 654321. An empty list gives an empty result; every Cusip9 needs at least six characters.
        /// </summary>
        public static List<string> GetUniqueCusip6ListFromSecurities(List<SubmitterSecurity> uniqueSecurities)
        {
            uniqueSecurities.Sort((subSecurity1, subSecurity2) => subSecurity1.Security.Cusip9.CompareTo(subSecurity2.Security.Cusip9));

            var uniqueCusip6List = new List<string>();
            if (uniqueSecurities.Count > 0)
            {
                var currentCusip6 = uniqueSecurities[0].Security.Cusip9.Substring(0, 6);
                uniqueCusip6List.Add(currentCusip6);

                foreach (var subSecurity in uniqueSecurities)
                {
                    var cusipToCheck = subSecurity.Security.Cusip9.Substring(0, 6);
                    if (!cusipToCheck.Equals(currentCusip6))
                    {
                        currentCusip6 = cusipToCheck;
                        uniqueCusip6List.Add(cusipToCheck);
                    }
                }
            }
            return uniqueCusip6List;
        }

        public List<Issuer> BuildIssuers(IEnumerable<string> uniqueCusip6List, List<SubmitterSecurity> uniqueSubmitterSecurities, Boolean loadIssues)
        {
            return GetIssuersFromCusip6List(uniqueCusip6List, uniqueSubmitterSecurities, loadIssues);
        }

        /// <summary>
        /// Issuer lookups run once per prefix in the given order; with loadIssues false, IssueList
        /// stays as the lookup or the Issuer constructor left it.
        /// </summary>
        public static List<Issuer> GetIssuersFromCusip6List(IEnumerable<string> uniqueCusip6List, List<SubmitterSecurity> uniqueSubmitterSecurities, Boolean loadIssues)
        {
            var issuerList = new List<Issuer>();

            foreach (var cusip6 in uniqueCusip6List)
            {
                var issuerObj = IssuerDetailBuilder.GetIssuerByCusip6FromSubmissionIssueOrSecurityMaster(cusip6);

                if (issuerObj == null)
                {
                    issuerObj = new Issuer
                    {
                        Cusip6 = cusip6
                    };
                }

                if (loadIssues)
                {
                    issuerObj.IssueList = GetIssuesFromAssignedSecurityList(uniqueSubmitterSecurities, cusip6);
                }

                issuerList.Add(issuerObj);
            }

            return issuerList;
        }

        /// <summary>
        /// A null list gives 0. Only selected submitter securities are gathered, then reduced by
        /// the mapper to unique ones, so one CUSIP selected under two issues can count once.
        /// </summary>
        public static int GetCusipCountFromIssueList(List<Issue> issueList)
        {
            var count = 0;
            if (issueList != null)
            {
                var securitiesList = new List<SubmitterSecurity>();
                foreach (var issue in issueList)
                {
                    foreach (var subSecurity in issue.SubmitterSecurities)
                    {
                        if (subSecurity.SelectedForContinuingDisclosure)
                        {
                            securitiesList.Add(subSecurity);
                        }
                    }
                }
                var uniqueSecurites = ContinuingDisclosureSubmitterSecurityMapper.GetUniqueSecuritiesFromSecurityList(securitiesList);
                count = uniqueSecurites.Count;
            }

            return count;
        }

        /// <summary>
        /// Builds the full tree for the prefix, adds bucket entries for given CUSIPs absent from
        /// it, marks selection, then filters. This overload strips unselected securities; the
        /// SubmitterSecurity overload keeps every security of any issue with a selection.
        /// </summary>
        public static List<Issue> GetIssuesFromAssignedSecurityList(List<Security> securities, string cusip6)
        {
            var securityIssueDTOList = ContinuingDisclosureSubmitterSecurityMapper.GetUniqueSecurityIssueDTOsFromSecurityIssueDTOList(SecurityDAO.GetSecurityIssueDTOsByCusip6(cusip6));
            var issueList = IssueSecurityTreeMapper.ToModel(securityIssueDTOList);

            foreach (var security in securities)
            {
                // Must run before marking and filtering: bucket entries arrive preselected, so the
                // bucket issue passes the filter.
                ProcessSecurityForUndefinedBucket(cusip6, security.Cusip9, issueList);
            }
            MarkSelectedCusipsOnIssueList(issueList, securities);
            return FilterSelectedIssuesAndSecurities(issueList, true);
        }

        public static List<Issue> GetIssuesFromAssignedSecurityList(List<SubmitterSecurity> securities, string cusip6)
        {
            var securityIssueDTOList = ContinuingDisclosureSubmitterSecurityMapper.GetUniqueSecurityIssueDTOsFromSecurityIssueDTOList(SecurityDAO.GetSecurityIssueDTOsByCusip6(cusip6));
            var issueList = IssueSecurityTreeMapper.ToModel(securityIssueDTOList);

            foreach (var security in securities)
            {
                ProcessSecurityForUndefinedBucket(cusip6, security.Security.Cusip9, issueList);
            }
            MarkSelectedCusipsOnIssueList(issueList, securities);
            return FilterSelectedIssuesAndSecurities(issueList, false);
        }

        /// <summary>
        /// Skips CUSIPs that don't begin with cusip6, since a tree for that prefix cannot hold
        /// them. The match compares eight characters and ignores the ninth. Example: for cusip6
        /// 123456 and cusip9 123456AB7, an existing 123456AB3 counts as found; with none, the CUSIP
        /// goes to the bucket. Bucket entries sit in SubmitterSecurities, so a repeated CUSIP finds
        /// its earlier entry and isn't added twice. A matching cusip9 needs at least eight
        /// characters.
        /// </summary>
        public static void ProcessSecurityForUndefinedBucket(string cusip6, string cusip9, List<Issue> issues)
        {
            // ensure that selected cusip9 is associated with supplied issuer. passed list of issues from database are always retrieved based on the cusip6
            if (cusip9.StartsWith(cusip6))
            {
                var subSecFound = false;
                foreach (var issue in issues)
                {
                    foreach (var subSec in issue.SubmitterSecurities)
                    {
                        if (subSec.Security.Cusip9.StartsWith(cusip9.Substring(0, 8)))
                        {
                            subSecFound = true;
                            break;
                        }
                    }

                    if (subSecFound)
                    {
                        break;
                    }
                }

                if (!subSecFound)
                {
                    AddSecurityToUndefinedBucket(issues, new SubmitterSecurity(new Security(cusip9)).Security);
                }
            }
        }

        /// <summary>
        /// Flags are only ever set to true, never cleared. A tree security is selected when any
        /// given Cusip9 starts with its first eight characters, so a CUSIP that differs only in the
        /// ninth character still marks it. Tree Cusip9 values need at least eight characters.
        /// </summary>
        private static void MarkSelectedCusipsOnIssueList(IEnumerable<Issue> issues, IEnumerable<Security> selectedSecurities)
        {
            foreach (var issue in issues)
            {
                foreach (var subSec in issue.SubmitterSecurities)
                {
                    foreach (var sec in selectedSecurities)
                    {
                        if (sec.Cusip9.StartsWith(subSec.Security.Cusip9.Substring(0, 8)))
                        {
                            subSec.SelectedForContinuingDisclosure = true;
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Uses the same eight-character matching as the Security overload, reading each Cusip9
        /// through its SubmitterSecurity.
        /// </summary>
        private static void MarkSelectedCusipsOnIssueList(IEnumerable<Issue> issues, IEnumerable<SubmitterSecurity> selectedSecurities)
        {
            foreach (var issue in issues)
            {
                foreach (var subSec in issue.SubmitterSecurities)
                {
                    foreach (var selectedSubSec in selectedSecurities)
                    {
                        if (selectedSubSec.Security.Cusip9.StartsWith(subSec.Security.Cusip9.Substring(0, 8)))
                        {
                            subSec.SelectedForContinuingDisclosure = true;
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Flattens in issuer then issue order without removing duplicates; every issuer's
        /// IssueList is enumerated, so it must be set.
        /// </summary>
        public static List<SubmitterSecurity> GetAllSubmitterSecuritiesFromIssuers(List<Issuer> issuers)
        {
            var subSecurities = new List<SubmitterSecurity>();

            foreach (var issuer in issuers)
            {
                foreach (var issue in issuer.IssueList)
                {
                    subSecurities.AddRange(issue.SubmitterSecurities);
                }
            }

            return subSecurities;
        }

        /// <summary>
        /// Keeps options of the given type whose Rule15c212Flag equals rule15c2cIndicator, except
        /// the two excluded subtypes; kept options are changed in place and returned as the same
        /// objects.
        /// </summary>
        public static List<ContinuingDisclosureData> GetMappedAvailableDisclosureOptionsToExistingOptionsByFilter(List<ContinuingDisclosureData> options, ContinuingDisclosureType type, Boolean rule15c2cIndicator, List<ContinuingDisclosureData> savedOptions)
        {
            var matchedData = new List<ContinuingDisclosureData>();

            foreach (var data in options)
            {
                if (data.Type == type && data.Rule15c212Flag == rule15c2cIndicator && data.DisclosureSubType != ContinuingDisclosureSubType.EventsEnableAssetRepresentationsReview
                    && data.DisclosureSubType != ContinuingDisclosureSubType.Disclosure_Failure)
                {
                    // Each saved option with the same subtype overwrites the dates, OtherText and
                    // PeriodType; the loop doesn't stop, so with several matches the last in
                    // savedOptions wins, and an option with no match keeps its own values.
                    foreach (var existing in savedOptions)
                    {
                        if (existing.DisclosureSubType == data.DisclosureSubType)
                        {
                            //set dates here
                            data.AsOfDate = existing.AsOfDate;
                            data.BeginDate = existing.BeginDate;
                            data.DatedDate = existing.DatedDate;
                            data.EndDate = existing.EndDate;
                            data.OtherText = existing.OtherText;
                            data.PeriodType = existing.PeriodType;
                        }
                    }
                    matchedData.Add(data);
                }
            }
            return matchedData;
        }

        public static Dictionary<string, SortedList<string, string>> GetAvailableDisclosureCategories()
        {
            var availableDisclosureCategories = ContinuingDisclosureSubmissionDAO.GetAvailableDisclosureCategories();


            return BuildDisclosureCategoriesMap(availableDisclosureCategories);

        }

        public Dictionary<string, SortedList<string, string>> GetAllDisclosureCategories()
        {
            var allCategories = new ContinuingDisclosureSubmissionDAO().GetAllDisclosureCategories();

            return BuildDisclosureCategoriesMap(allCategories);

        }

        /// <summary>
        /// All five keys exist up front, so callers can index any of them even when empty;
        /// UNDISCLOSED is never filled here. Each SortedList maps short text to code, ordered by
        /// short text, and SortedList.Add throws ArgumentException when two options of one type
        /// share a short text. Types other than the four handled ones are skipped.
        /// </summary>
        public static Dictionary<string, SortedList<string, string>> BuildDisclosureCategoriesMap(List<ContinuingDisclosureData> continuingDisclosureCategories)
        {
            var categories = new Dictionary<string, SortedList<string, string>>();
            categories["FINANCIAL"] = new SortedList<string, string>();
            categories["EVENT"] = new SortedList<string, string>();
            categories["UNDISCLOSED"] = new SortedList<string, string>(); // deprecated
            categories["ABS"] = new SortedList<string, string>();
            categories["BANKLOAN"] = new SortedList<string, string>();

            foreach (var option in continuingDisclosureCategories)
            {
                switch (option.Type)
                {
                    case ContinuingDisclosureType.Annual:
                        categories["FINANCIAL"].Add(option.DisclosureSubTypeShortText, option.DisclosureSubTypeCode);
                        break;
                    case ContinuingDisclosureType.Event:
                        categories["EVENT"].Add(option.DisclosureSubTypeShortText, option.DisclosureSubTypeCode);
                        break;
                    case ContinuingDisclosureType.ABS:
                        categories["ABS"].Add(option.DisclosureSubTypeShortText, option.DisclosureSubTypeCode);
                        break;
                    case ContinuingDisclosureType.BANKLOAN:
                        categories["BANKLOAN"].Add(option.DisclosureSubTypeShortText, option.DisclosureSubTypeCode);
                        break;
                }
            }

            return categories;
        }
    }
}
