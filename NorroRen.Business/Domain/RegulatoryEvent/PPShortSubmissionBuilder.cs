/*
 * Loads a short submission by transaction id and fills in its organization name, CUSIP list and
 * documents from separate sources; a null lookup result is returned without enrichment.
 */
using System.Diagnostics.CodeAnalysis;
using NorroRen.Business.DataAccess.DAO;
using NorroRen.BusinessModel.Model;

namespace NorroRen.Business.Domain.RegulatoryEvent
{
    public class PPShortSubmissionBuilder
    {
        private readonly IShortSubmissionDAO _shortSubmissionDao;
        private readonly IGatewayDataMerger _gatewayDataMerger;

        public PPShortSubmissionBuilder(IShortSubmissionDAO shortSubmissionDao, IGatewayDataMerger gatewayDataMerger)
        {
            _shortSubmissionDao = shortSubmissionDao;
            _gatewayDataMerger = gatewayDataMerger;
        }

        /// <summary>
        /// Default constructor that passes new concrete DAO and merger instances to the injecting
        /// constructor, and is excluded from coverage measurement.
        /// </summary>
        [ExcludeFromCodeCoverage]
        public PPShortSubmissionBuilder() : this(new ShortSubmissionDAO(), new GatewayDataMerger())
        {
        }

        public ShortSubmission BuildSubmissionByTransactionId(string transactionId)
        {
            var shortSubmission = _shortSubmissionDao.GetShortSubmissionByTransactionId(transactionId);

            if (shortSubmission != null)
            {
                // Overwrites the loaded organization name with the gateway lookup by TorrotoId; a
                // null EmmaTORROTOUserData or Organization would throw here.
                shortSubmission.EmmaTORROTOUserData.Organization.Name =
                    _gatewayDataMerger.GetOrganizationName(shortSubmission.EmmaTORROTOUserData.TorrotoId);

                // Both lookups key on the loaded record's TransactionId rather than on the
                // argument passed in.
                shortSubmission.CUSIPList =
                    ShortSubmissionCusipDAO.GetSubmissionCusips(shortSubmission.TransactionId);

                shortSubmission.Documents =
                    new ShortDocumentDAO().GetDocumentsByTransactionId(shortSubmission.TransactionId);
            }

            return shortSubmission;
        }
    }
}
