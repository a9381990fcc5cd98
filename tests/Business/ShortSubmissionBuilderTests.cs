using System.Linq;
using Emma.Config;
using NorroRen.Business.DataAccess.GatewayWS2Proxy;
using NorroRen.Business.Domain.RegulatoryEvent;
using StandIns.Services;
using Xunit;
using static NorroRen.Tests.DataAccess.Kit;

namespace NorroRen.Tests.Business
{
    // Short (ARS/VRDO) submission loading, with the submitter's organisation name from the gateway.
    public class ShortSubmissionBuilderTests
    {
        private readonly GatewayWS2StandIn _gateway = StandInHost.Start<GatewayWS2StandIn>();

        /// <summary>
        /// The answers are queued in the order the builder queries: submission, CUSIPs, documents,
        /// files.
        /// </summary>
        private static Database Submission()
        {
            var db = Fresh();
            db.Answer("pkg_short.sp_short_subscr_submission_nm", Database.Table(
                "transaction_id, submission_id, submission_status, principal_torroto_id, short_instrument_type, transition_period_flag, unavailable_document_flag, update_date_time, update_user, torroto_id",
                R("T7", "A1", "PUBLISHED", "P1", "VRDO", "N", "N", D.T("2024-05-01"), "u1", "U1")));
            db.Answer("pkg_short.sp_short_subscr_cusip", Database.Table("cusip, transaction_id, submission_id", R("030370AB1", "T7", "A1"), R("030370AC9", "T7", "A1")));
            db.Answer("pkg_short.sp_get_short_document", Database.Table("transaction_id, document_id, submission_id, short_document_type, document_status, posting_date_time, document_order, document_desc",
                R("T7", "D1", "A1", "RMKT_AGREEMENT", "ACTIVE", D.T("2024-05-01"), 1m, "Agreement")));
            db.Answer("pkg_short.sp_get_short_document_files", Database.Table("transaction_id, file_id, document_id, file_status"));
            return db;
        }

        [Fact]
        public void ASubmissionGetsTheGatewayOrganisationNameItsCusipsAndDocuments()
        {
            Submission();
            // The organisation name is looked up by the submission's torroto_id, U1, not by its
            // update_user.
            _gateway.Answer("GetMultipleOrgNames", new[] { new OrgName { TorrotoId = "U1", OrganizationName = "Alder Remarketing" } });

            var submission = new PPShortSubmissionBuilder().BuildSubmissionByTransactionId("T7");

            Assert.Equal("Alder Remarketing", submission.EmmaTORROTOUserData.Organization.Name);
            Assert.Equal(new[] { "U1" }, (string[])_gateway.SentTo("GetMultipleOrgNames")[0].Args[0]);
            Assert.Equal(new[] { "030370AB1", "030370AC9" }, submission.CUSIPList.Select(c => c.ValidCUSIP9));
            Assert.Equal("D1", submission.Documents.Single().DocumentId);
        }

        [Fact]
        public void AnUnknownTransactionIsNullWithNoFurtherLookUps()
        {
            var db = Fresh();
            // With no submission row, the builder stops after the first query and never calls the
            // gateway.
            db.Answer("pkg_short.sp_short_subscr_submission_nm", Database.Table("transaction_id"));

            Assert.Null(new PPShortSubmissionBuilder().BuildSubmissionByTransactionId("T8"));
            Assert.Single(db.Sent);
            Assert.Empty(_gateway.SentTo("GetMultipleOrgNames"));
        }
    }
}
