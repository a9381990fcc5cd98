using System;
using System.Collections.Generic;
using System.Linq;
using NorroRen.Business.DataAccess.GatewayWS2Proxy;
using NorroRen.Business.Domain;
using StandIns.Services;
using Xunit;

namespace NorroRen.Tests.Business
{
    // Organisation names and confirmation statuses merged in from the gateway (GatewayDataMerger over GatewayWS2).
    public class GatewayDataMergerTests
    {
        /// <summary>
        /// Fields stay unset unless a test assigns them, so a null Name or a false Confirmed means
        /// the merger never wrote to that row.
        /// </summary>
        private sealed class Row
        {
            public string Id;
            public string Name;
            public bool Confirmed;
        }

        private readonly GatewayWS2StandIn _gateway = StandInHost.Start<GatewayWS2StandIn>();

        private static List<Row> Rows(params string[] ids)
        {
            return ids.Select(id => new Row { Id = id }).ToList();
        }

        [Fact]
        public void Names_are_asked_once_for_the_distinct_ids_and_missing_ones_get_a_placeholder()
        {
            // A3 comes back with an empty organisation name, which the merger treats like an
            // unknown id.
            _gateway.Answer("GetMultipleOrgNames", new[] { new OrgName { TorrotoId = "A1", OrganizationName = "Acme" }, new OrgName { TorrotoId = "A3", OrganizationName = "" } });
            // The empty id is never sent, A1 appears twice, and A2 is unknown to the gateway;
            // results still land row by row in the original order.
            var rows = Rows("A1", "", "A2", "A1", "A3");

            new GatewayDataMerger().MergeOrganizationName(rows, r => r.Id, (r, n) => r.Name = n);

            Assert.Equal(new[] { "Acme", "(Missing TORROTO ID)", "TORROTO ID A2", "Acme", "TORROTO ID A3" }, rows.Select(r => r.Name));
            // One call for all rows, carrying only distinct non-empty ids in first-seen order.
            Assert.Equal(new[] { "A1", "A2", "A3" }, (string[])_gateway.SentTo("GetMultipleOrgNames").Single().Args[0]);
        }

        [Fact]
        public void A_failing_gateway_makes_every_name_unavailable_and_rows_without_ids_skip_it()
        {
            _gateway.Answer("GetMultipleOrgNames", new Exception("gateway down"));
            var rows = Rows("A1", "A2");
            // Null and empty ids both count as missing.
            var noIds = Rows(null, "");
            var merger = new GatewayDataMerger();

            merger.MergeOrganizationName(rows, r => r.Id, (r, n) => r.Name = n);
            merger.MergeOrganizationName(noIds, r => r.Id, (r, n) => r.Name = n);

            Assert.Equal(new[] { "(Unavailable)", "(Unavailable)" }, rows.Select(r => r.Name));
            Assert.Equal(new[] { "(Missing TORROTO ID)", "(Missing TORROTO ID)" }, noIds.Select(r => r.Name));
            // The second merge has no ids to look up, so it makes no gateway call; only the failed
            // first call is recorded.
            Assert.Single(_gateway.SentTo("GetMultipleOrgNames"));
        }

        [Fact]
        public void One_name_is_the_gateway_name_empty_when_unknown_or_unavailable_on_failure()
        {
            // Three answers queued and used in call order: found, empty result, failure.
            _gateway.Answer("GetMultipleOrgNames", new[] { new OrgName { TorrotoId = "A1", OrganizationName = "Acme" } })
                .Answer("GetMultipleOrgNames", new OrgName[0]).Answer("GetMultipleOrgNames", new Exception("gateway down"));
            var merger = new GatewayDataMerger();

            // A null id gives "" without a call, which is why 66 counts three calls for four
            // look-ups.
            Assert.Equal(new[] { "Acme", "", "(Unavailable)", "" },
                new[] { merger.GetOrganizationName("A1"), merger.GetOrganizationName("A9"), merger.GetOrganizationName("A1"), merger.GetOrganizationName(null) });
            Assert.Equal(3, _gateway.SentTo("GetMultipleOrgNames").Count);
        }

        [Fact]
        public void Confirmation_statuses_are_merged_by_id_and_unknown_or_missing_ids_are_unconfirmed()
        {
            _gateway.Answer("GetMultipleOrgConfirmationStatuses", new[] { new OrgConfirmationStatus { TorrotoId = "A1", ConfirmationStatus = true }, new OrgConfirmationStatus { TorrotoId = "A2", ConfirmationStatus = false } });
            // A3 is sent but absent from the answer; the null id is not sent. Both end
            // unconfirmed.
            var rows = Rows("A1", "A2", "A3", null);

            new GatewayDataMerger().MergeConfirmationStatus(rows, r => r.Id, (r, b) => r.Confirmed = b);

            Assert.Equal(new[] { true, false, false, false }, rows.Select(r => r.Confirmed));
            Assert.Equal(new[] { "A1", "A2", "A3" }, (string[])_gateway.SentTo("GetMultipleOrgConfirmationStatuses").Single().Args[0]);
        }

        [Fact]
        public void One_status_is_the_gateway_status_and_a_failed_look_up_confirms_nothing()
        {
            _gateway.Answer("GetMultipleOrgConfirmationStatuses", new[] { new OrgConfirmationStatus { TorrotoId = "A1", ConfirmationStatus = true } })
                .Answer("GetMultipleOrgConfirmationStatuses", new OrgConfirmationStatus[0]).Answer("GetMultipleOrgConfirmationStatuses", new Exception("gateway down"));
            var rows = Rows("A1", "A2");
            var merger = new GatewayDataMerger();

            Assert.Equal(new[] { true, false, false, false },
                new[] { merger.GetConfirmationStatus("A1"), merger.GetConfirmationStatus("A9"), merger.GetConfirmationStatus("A1"), merger.GetConfirmationStatus("") });
            merger.MergeConfirmationStatus(rows, r => r.Id, (r, b) => r.Confirmed = b);

            Assert.Equal(new[] { false, false }, rows.Select(r => r.Confirmed));
            // Four gateway calls in all across the four look-ups and the merge, against three
            // queued answers.
            Assert.Equal(4, _gateway.SentTo("GetMultipleOrgConfirmationStatuses").Count);
        }
    }
}
