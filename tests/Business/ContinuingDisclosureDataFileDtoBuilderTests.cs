using System;
using System.Collections.Generic;
using System.Linq;
using Emma.Config;
using NorroRen.Business.DataAccess.DTO;
using NorroRen.Business.DataAccess.GatewayWS2Proxy;
using NorroRen.Business.Domain.RegulatoryEvent;
using NorroRen.BusinessModel.Model;
using NorroRen.Tests.DataAccess;
using StandIns.Services;
using Xunit;

namespace NorroRen.Tests.Business
{
    // A security's CD documents (ContinuingDisclosureDataFileDTOBuilder), grouped by subtype, with the AFD summary.
    public class ContinuingDisclosureDataFileDtoBuilderTests
    {
        private const string Procedure = "pkg_cusip.sp_get_cusip_cd_doc_categories";
        private const string Columns = "document_id, transaction_id, submission_id, document_type, document_status, parent_document_id, document_order, document_desc, file_posting_date_time, file_id, file_name, file_path, file_size, file_order, file_type, update_user, update_date, image_t, image_f, file_status, received_from_issuer_date, period_desc, PERIOD_AS_OF_DATE, PERIOD_FROM_DATE, PERIOD_TO_DATE, DOCUMENT_DATED_DATE, OTHER_DESC, DISCLOSURE_CATEGORY, disclosure_category_short, active_to_date, continuing_disclosure_type, user_torroto_id, last_submission_date, orig_posting_date";

        private readonly GatewayWS2StandIn _gateway = StandInHost.Start<GatewayWS2StandIn>();
        private readonly Database _db = Kit.Fresh();
        private readonly IContinuingDisclosureDataFileDTOBuilder _builder = new ContinuingDisclosureDataFileDTOBuilder();

        /// <summary>
        /// Document and transaction ids are derived from the file id, so each row is unique. The
        /// short category is the lowercase category.
        /// </summary>
        private static object[] File(string fileId, string posted, string category, string type, string submitter, string period = null, string periodEnd = null, DateTime? activeTo = null)
        {
            return Kit.R("document_id", "D" + fileId, "transaction_id", "T" + fileId, "file_id", fileId, "file_posting_date_time", D.T(posted), "DISCLOSURE_CATEGORY", category,
                "disclosure_category_short", category.ToLowerInvariant(), "continuing_disclosure_type", type, "user_torroto_id", submitter, "period_desc", period, "PERIOD_TO_DATE", D.N(periodEnd), "active_to_date", activeTo);
        }

        private void Files(params object[][] rows)
        {
            _db.Answer(Procedure, Kit.Named(Columns, rows));
        }

        [Fact]
        public void Files_of_a_cusip_are_grouped_by_subtype_with_each_submitter_asked_once()
        {
            Files(File("F1", "2024-01-05", "BUDGET", "FINANCIAL", "U1"), File("F2", "2024-01-06", "BUDGET", "FINANCIAL", "U2"),
                File("F3", "2024-01-07", "BOND_CALL", "EVENT", "U1"), File("F4", "2024-01-08", "AUDITED", "FINANCIAL", ""));
            _gateway.Answer("GetMultipleOrgConfirmationStatuses", new[] { new OrgConfirmationStatus { TorrotoId = "U1", ConfirmationStatus = true } })
                .Answer("GetMultipleOrgConfirmationStatuses", new[] { new OrgConfirmationStatus { TorrotoId = "U2", ConfirmationStatus = false } });

            var groups = _builder.GetCDSubTypeFileDTOByCusip9("037833100");

            // Groups run FINANCIAL before EVENT, then by short text. Files of one subtype stay
            // together in posting order.
            Assert.Equal(new[] { "audited:F4", "budget:F1,F2", "bond_call:F3" }, groups.Select(g => g.DisclosureSubTypeShortText + ":" + string.Join(",", g.CDFileDTOList.Select(f => f.SubmissionFile.FileId))));
            // F4 has no submitter and is flagged confirmed without a gateway call. F3 reuses the
            // answer already given for U1.
            Assert.Equal(new[] { true, false, true, true }, groups.SelectMany(g => g.CDFileDTOList).OrderBy(f => f.SubmissionFile.FileId).Select(f => f.ConfirmationFlag));
            // Each distinct non-empty submitter is asked once, one id per call, and the queued
            // answers are taken in that order.
            Assert.Equal(new[] { "U1", "U2" }, _gateway.SentTo("GetMultipleOrgConfirmationStatuses").Select(c => ((string[])c.Args[0]).Single()));
            Assert.Equal("037833100", Kit.Sent(Procedure)["p_cusip"]);
        }

        [Fact]
        public void A_subtype_group_whose_category_ended_is_expired_unless_it_is_a_bank_loan()
        {
            Files(File("F1", "2024-01-05", "BUDGET", "FINANCIAL", "", activeTo: D.T("2019-02-27")), File("F2", "2024-01-06", "BANK_LOAN_PRE", "FINANCIAL", "", activeTo: D.T("2019-02-27")),
                File("F3", "2024-01-07", "ANNUAL", "FINANCIAL", "", activeTo: DateTime.Now.AddYears(5)), File("F4", "2024-01-08", "BOND_CALL", "EVENT", ""));

            var groups = _builder.GetCDSubTypeFileDTOByCusip9("037833100");

            // Only a subtype whose active-to date has passed is expired. The bank-loan subtype
            // with the same past date is not, and neither are a future or missing date.
            Assert.Equal(new[] { "annual:False", "bank_loan_pre:False", "budget:True", "bond_call:False" }, groups.Select(g => g.DisclosureSubTypeShortText + ":" + g.IsExpiredAndNotBankLoan()));
        }

        [Fact]
        public void Submission_files_of_a_cusip_come_newest_first_with_their_confirmation()
        {
            Files(File("F1", "2024-01-05", "BUDGET", "FINANCIAL", "U1"), File("F2", "2024-02-05", "BOND_CALL", "EVENT", "U1"));
            _gateway.Answer("GetMultipleOrgConfirmationStatuses", new[] { new OrgConfirmationStatus { TorrotoId = "U1", ConfirmationStatus = true } });

            var files = _builder.GetCDSubmissionFileDTOsByCusip("037833100");

            Assert.Equal(new[] { "F2", "F1" }, files.Select(f => f.SubmissionFile.FileId));
            Assert.All(files, f => Assert.True(f.ConfirmationFlag));
        }

        [Fact]
        public void The_afd_summary_takes_the_newest_year_end_first_posted_after_its_end()
        {
            Files(File("F1", "2023-05-01", "ANNUAL", "FINANCIAL", "", "YEAR_END", "2023-06-30"),
                File("F2", "2023-01-15", "ANNUAL", "FINANCIAL", "", "YEAR_END", "2022-06-30"),
                File("F3", "2023-03-01", "AUDITED", "FINANCIAL", "", "OTHER_PERIOD_BEGIN", "2022-06-30"),
                File("F4", "2023-02-01", "AUDITED", "FINANCIAL", "", "YEAR_END", "2022-06-30"),
                File("F5", "2023-09-01", "BUDGET", "FINANCIAL", "", "YEAR_END", "2023-06-30"),
                File("F6", "2023-09-01", "ANNUAL", "FINANCIAL", "", "QUARTERLY", "2023-03-31"));

            var afd = _builder.GetMostRecentCDForAFD("037833100");

            // F1 is excluded because it was posted before its period end, and F6 because it is
            // quarterly. That leaves the 2022 year end, whose earliest annual posting is F2 on
            // 01/15/2023.
            Assert.Equal(new[] { "06/30/2022", "01/15/2023", "06/30/2023" }, new[] { afd.FYE, afd.PostedDate, afd.BlueFYE });
            Assert.Equal(new[] { "F2" }, afd.AnnualDocs.Select(f => f.FileId));
            // Audited documents for the same period end are included whatever their period
            // description, so both F3 and F4 are listed.
            Assert.Equal(new[] { "F3", "F4" }, afd.AuditedDocs.Select(f => f.FileId));
        }

        [Fact]
        public void Without_a_year_end_posted_after_its_end_the_afd_summary_is_not_available()
        {
            Files(File("F1", "2023-05-01", "ANNUAL", "FINANCIAL", "", "OTHER_PERIOD_BEGIN", "2023-06-30"), File("F2", "2030-01-01", "ANNUAL", "FINANCIAL", "", "YEAR_END", "2099-06-30"));

            var afd = _builder.GetMostRecentCDForAFD("037833100");

            // F1 is not a year end, and F2 was posted before its end, so no field has a value.
            Assert.Equal(new[] { "N/A", "N/A", "-" }, new[] { afd.FYE, afd.PostedDate, afd.BlueFYE });
        }

        [Fact]
        public void Subtype_groups_follow_runs_of_the_same_subtype_and_sort_by_type_then_short_text()
        {
            Func<ContinuingDisclosureType, ContinuingDisclosureSubType, string, ContinuingDisclosureSubmissionFileDTO> file = (type, sub, text) =>
                new ContinuingDisclosureSubmissionFileDTO { DisclosureType = type, DisclosureData = new ContinuingDisclosureData { DisclosureSubType = sub, DisclosureSubTypeShortText = text } };
            var files = new List<ContinuingDisclosureSubmissionFileDTO>
            {
                file(ContinuingDisclosureType.Event, ContinuingDisclosureSubType.Bond_Call, "Call"), file(ContinuingDisclosureType.Event, ContinuingDisclosureSubType.Bond_Call, "Call"),
                file(ContinuingDisclosureType.Annual, ContinuingDisclosureSubType.Budget, "Budget"), file(ContinuingDisclosureType.Annual, ContinuingDisclosureSubType.Annual, "Annual")
            };

            var groups = _builder.GetCdSubTypesFilesFromSubmissionFiles(files);

            // Adjacent files of one subtype form one group. Groups sort by type, Annual before
            // Event, then by short text.
            Assert.Equal(new[] { "Annual:1", "Budget:1", "Call:2" }, groups.Select(g => g.DisclosureSubTypeShortText + ":" + g.CDFileDTOList.Count));
            // A null list gives an empty result, not an exception.
            Assert.Empty(_builder.GetCdSubTypesFilesFromSubmissionFiles(null));
        }
    }
}
