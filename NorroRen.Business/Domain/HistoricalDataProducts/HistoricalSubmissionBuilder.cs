/*
 * Rebuilds a stored continuing-disclosure or PM submission from its transaction id. It loads the
 * header record, then attaches disclosure data, securities, documents, contacts and issues from
 * several DAOs. Some loads go through the constructor-injected DAOs and others through calls on
 * DAO type names, and only the former can be replaced via the second constructor. A missing record
 * is handled differently by the two paths: the CD path throws, the PM path returns null.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

using NorroRen.Business.DataAccess.DAO;
using NorroRen.Business.DataAccess.TextMappers;
using NorroRen.BusinessModel.Model;
using NorroRen.Business.DataAccess.Domain; using Emma.Config;

namespace NorroRen.Business.Domain.HistoricalDataProducts
{
    public class HistoricalSubmissionBuilder
    {
        private readonly IHistoricalSubmissionDao _submissionDao;
        private readonly IFeatureSetSwitch _featureSwitch;
        private readonly IHistoricalPmSubmissionDao _historySubmissionDao;
        private ISubmitterSecurityDAO _submitterSecurityDao;
        [ExcludeFromCodeCoverage]
        public HistoricalSubmissionBuilder() : this(new HistoricalSubmissionDAO(),new HistoricalPMSubmissionDAO(), new SubmitterSecurityDAO(), new FeatureSetSwitch()) { }

        public HistoricalSubmissionBuilder(IHistoricalSubmissionDao submissionDao,IHistoricalPmSubmissionDao historySubmissionDao, ISubmitterSecurityDAO submitterSecurityDao, IFeatureSetSwitch featureSwitch)
        {
            _submissionDao = submissionDao;
            _featureSwitch = featureSwitch;
            _historySubmissionDao = historySubmissionDao;
            _submitterSecurityDao = submitterSecurityDao;
        }

        /// <summary>
        /// Order matters here. DisclosureOptions must be loaded before AddCdSubcategories, which
        /// walks that list. Issues are appended to the list the loaded submission already holds, so
        /// that list must be non-null.
        /// </summary>
        public ContinuingDisclosureSubmission BuildCDSubmissionByTransactionId(string transactionId)
        {
            var submission = HistoricalCDSubmissionDAO.GetSubmissionByTransactionId(transactionId);

            if (submission == null)
            {
                throw new ApplicationException("HistoricalSubmissionBuilder.BuildCDSubmissionByTransactionId: No CD Submission found in database for transaction id = " + transactionId);
            }

            submission.DisclosureOptions =  HistoricalCDSubmissionDAO.GetContinuingDisclosureData(transactionId);
            AddCdSubcategories(transactionId, submission.DisclosureOptions);

            var securities = HistoricalCDSubmissionDAO.GetContinuingDisclosureCusipsByTransactionId(transactionId); 
            submission.UserAddedSubmitterSecurities = SubmitterSecurity.GetSubmitterSecurities(securities);

            submission.Documents = HistoricalSubmissionDAO.GetDocumentsByTransactionId(transactionId);
            submission.EmmaTORROTOUserData = HistoricalCDSubmissionDAO.GetSubmitterContactRecordFromTransactionTable(transactionId);

            // Find keeps the first contact record of each type and returns the default value, null
            // for a class, when no record has that type.
            var contactRecords = HistoricalSubmissionDAO.GetSubmissionContacts(transactionId);
            submission.IssuerContact = contactRecords.Find(toMatch => toMatch.SubmissionContactType == ContactType.Issuer);
            submission.ObligorContact = contactRecords.Find(toMatch => toMatch.SubmissionContactType == ContactType.Obligor);

            submission.Issues.AddRange(_submissionDao.GetSubmissionIssuesByTransactionId(submission.TransactionId));

            return submission;
        }

        /// <summary>
        /// Loads every subcategory of the transaction in one call. Each disclosure item gets those
        /// whose category code equals the database string for its DisclosureSubType, then their
        /// subcategory codes are copied. For example, subcategories A1, A2 and B3 give a category A
        /// item the codes [1, 2] and a category B item [3], and an item matching none gets empty
        /// lists. The second pass reads CdSubcategories, so it must run after the first.
        /// </summary>
        public virtual void AddCdSubcategories(string transactionId, List<ContinuingDisclosureData> data)
        {
            var subCategories = HistoricalCDSubmissionDAO.GetCdSubcategories(transactionId);
            data.ForEach(i => i.CdSubcategories = subCategories
                                                    .Where(s => s.DisclosureCategoryCode ==
                                                                ContinuingDisclosureTextMapper.MapEnumValueToDatabaseString(i.DisclosureSubType))
                                                    .ToList());
            data.ForEach(i => i.CdSubcategoryCodes = i.CdSubcategories.Select(s => s.SubcategoryCode).ToList());
        }

        /// <summary>
        /// Returns null when no PM submission exists for the id. Otherwise it marks the result as
        /// an existing submission, replaces Issues with those stored for the transaction and fills
        /// each issue before loading documents and contacts.
        /// </summary>
        public Submission BuildPmSubmissionByTransactionId(string transactionId)
        {
           var submission = HistoricalPMSubmissionDAO.GetSubmissionByTransactionId(transactionId);

            if (submission != null)
            {
                submission.SubmissionInitializationResult = SubmissionInitializationResult.ExistingSubmission;
                submission.Issues = _submissionDao.GetSubmissionIssuesByTransactionId(submission.TransactionId);
                submission.ListOfCusip9OfLatestMaturityWhenNotUnderwritten = _historySubmissionDao.GetNotUnderwrittenCusipsByTransactionId(submission.TransactionId);

                foreach (var issue in submission.Issues)
                {
                    // Submitter securities are populated first because the retail order period
                    // step below iterates them.
                    new IssueDetailBuilder().PopulateSubmitterSecuritiesForSubmittedIssue(issue);
                    issue.NiidsIssueData = _submissionDao.GetIssueNiidsData(transactionId, issue.IssueId);
                    // Syndicate managers and obligors are loaded only when NiidsIssueData was
                    // found, since they are stored on that object.
                    if(issue.NiidsIssueData != null)
                    {
                        issue.NiidsIssueData.SyndicateManagers = _submissionDao.GetSyndicateManagers(transactionId, issue.IssueId);
                        issue.NiidsIssueData.ObligorOrganizations = _submissionDao.GetObligors(transactionId, issue.IssueId);
                    }

                    // All retail order periods for the issue are fetched once, then split across
                    // its securities by matching Cusip9.
                    var rops = _submitterSecurityDao.GetSecurityRetailOrderPeriods(submission.TransactionId, issue.IssueId);
                    issue.SubmitterSecurities.ForEach(m => m.Security.RetailOrderPeriods =
                                                        rops.Where(rp => rp.Cusip9 == m.Security.Cusip9).ToList());

                    issue.RefundedSecurities = _submitterSecurityDao.GetG32RefundedSecurities(submission.TransactionId, issue.IssueId);

                    // Only a remarketing issue flagged with a CUSIP change gets the original
                    // CUSIP9 of its remarketed security.
                    if (issue.IssueType == "REMARKETING" && issue.ChangeInCusipFlag)
                    {
                        issue.OriginalCUSIP9OfRemarketedSecurity = HistoricalPMSubmissionDAO.GetRemarketedCusips(issue.IssueId, issue.TransactionId);
                    }
                    HistoricalPMSubmissionDAO.BindCDUndertakingDetailsWithIssue(submission.TransactionId, issue);
                }
                submission.Documents = HistoricalSubmissionDAO.GetDocumentsByTransactionId(submission.TransactionId);
                submission.EmmaTORROTOUserData = HistoricalCDSubmissionDAO.GetSubmitterContactRecordFromTransactionTable(submission.TransactionId);
            
                var submissionContacts = HistoricalSubmissionDAO.GetSubmissionContacts(submission.TransactionId);
                // Only the first submission contact is kept. With none, SubmissionDocumentContact
                // stays as the header load left it.
                if (submissionContacts.Count > 0)
                {
                    submission.SubmissionDocumentContact = submissionContacts[0];
                }

                // For AR submissions, each document is first linked to its refunding issues and
                // CUSIPs, and then each issue's securities are narrowed. A security is kept when
                // its Cusip9 equals OriginalCusip9OfRefundedSecurity or that original is null. So
                // Cusip9 X with original Y is dropped, while X with original X or null stays.
                if (submission.Type == "AR")
                {
                    foreach (var doc in submission.Documents)
                    {
                        HistoricalPMSubmissionDAO.LoadAndAssociateARDRefundingIssueRelationships(doc, submission);
                        HistoricalPMSubmissionDAO.LoadAndAssociateARDDocCusipRelationships(doc);
                    }

                    foreach (Issue issue in submission.Issues)
                    {
                        issue.SubmitterSecurities = issue.SubmitterSecurities.FindAll(ss => ss.Security.Cusip9 == ss.Security.OriginalCusip9OfRefundedSecurity || ss.Security.OriginalCusip9OfRefundedSecurity == null);
                    }
                }
            }

            return submission;
        }
    }
}
