using System;
using System.Linq;
using Emma.Config;
using NorroRen.Business.DataAccess.DAO;
using NorroRen.BusinessModel.Model.Search;
using Xunit;
using static NorroRen.Tests.DataAccess.Kit;

namespace NorroRen.Tests.DataAccess
{
    // Quick search and search-ahead (QuickSearchDao).
    public class QuickSearchDaoTests
    {
        /// <summary>
        /// The sample limit is read with this inline text query, and the fake database answers and
        /// records it by its exact text, so this string must match what the DAO sends.
        /// </summary>
        private const string SampleLimitSql = "select config_value from emma.configuration where config_key='QuickSearchSampleLimit'";

        [Fact]
        public void Issuers_ReturnTheMatchesAndTheExpandedTerms()
        {
            var db = Fresh();
            db.Answer("searchuser.pkg_qsearch.by_isr_name", Database.Table("issuer_name, ihome_issuer_id, issuer_type, jw_meth_score",
                R("Ames City", "H1", "CITY", 0.97m), R("Ames Schools", "H2", null, null))).WithOutput("p_all_terms", "AMES|AMES CITY");

            var result = new QuickSearchDao().GetIssuers("AMES", 25, 500);

            Assert.Equal("AMES|AMES CITY", result.ExpandedSearchTerms);
            Assert.Equal(new[] { "Ames City/H1/CITY/0.97", "Ames Schools/H2//0" }, result.Issuers.Select(i => i.IssuerName + "/" + i.IHomeIssuerId + "/" + i.IHomeIssuerType + "/" + i.Score));
            var sent = Sent("searchuser.pkg_qsearch.by_isr_name");
            // The keyword, row maximum (25) and sample limit (500) are passed through unchanged.
            Assert.Equal(new object[] { "AMES", 25, 500 }, new[] { sent["p_keyword_list"], sent["p_row_max"], sent["p_sample_limit"] });
        }

        [Fact]
        public void SearchIssuers_UseTheSameProcedureWithAStateFilter_AndRankInCursorOrder()
        {
            var db = Fresh();
            db.Answer("searchuser.pkg_qsearch.by_isr_name", Database.Table("issuer_name, ihome_issuer_id, issuer_state_abbrev, avg_score, issuer_type",
                R("Ames City", "H1", "IA", 0.9m, "CITY"), R("Ames Water", "H3", "IA", null, "AUTHORITY")));

            var items = new QuickSearchDao().SearchIssuers(new QuickSearchParameters { DbSearchTerms = "AMES", State = "IA" }, 10, 100);

            // Unlike GetIssuers, names come back upper-cased, Rank numbers the rows in cursor
            // order from 1, and a null avg_score stays empty instead of becoming 0.
            Assert.Equal(new[] { "AMES CITY/H1/IA/0.9/CITY/1", "AMES WATER/H3/IA//AUTHORITY/2" }, items.Select(i => i.IssuerName + "/" + i.IssuerId + "/" + i.State + "/" + i.Score + "/" + i.IHomeIssuerType + "/" + i.Rank));
            var sent = Sent("searchuser.pkg_qsearch.by_isr_name");
            Assert.Equal("IA", sent["p_state_abbrev"]);
            // This call binds no p_all_terms parameter, so no expanded terms are read back.
            Assert.DoesNotContain(sent.Parameters, p => p.Name == "p_all_terms");
        }

        [Fact]
        public void SearchIssues_SendTheFiltersWithYesNoFlags()
        {
            var db = Fresh();
            db.Answer("searchuser.pkg_qsearch.by_desc_alias", Database.Table("issuer_name, ihome_issuer_id, issue_desc, issue_id, state, dated_date, avg_score",
                R("Ames", "H1", "GO Bonds 2020", "I1", "IA", new DateTime(2020, 1, 1), 0.8m)));
            var parameters = new QuickSearchParameters { DbSearchTerms = "GO", State = "IA", DtDatedDateFrom = new DateTime(2019, 1, 1), ExcludeMatured = true, TaxStatus = "N" };

            var item = new QuickSearchDao().SearchIssues(parameters, 10, 100, false).Single();

            Assert.Equal("AMES/GO Bonds 2020/I1/IA/0.8/1", item.IssuerName + "/" + item.IssueDesc + "/" + item.IssueId + "/" + item.State + "/" + item.Score + "/" + item.Rank);
            Assert.Equal(new DateTime(2020, 1, 1), item.DatedDate);
            var sent = Sent("searchuser.pkg_qsearch.by_desc_alias");
            // True flags go as "Y" and false or unset ones as "N". An unset dated-date bound goes
            // as DBNull.
            Assert.Equal(new object[] { "GO", "IA", new DateTime(2019, 1, 1), DBNull.Value, "N", "Y", "N", "N", 10, 100 },
                new[] { sent["p_keyword_list"], sent["p_state"], sent["p_dated_date_from"], sent["p_dated_date_to"], sent["p_tax_status"], sent["p_excl_mat"], sent["p_excl_compl_called"], sent["p_desc_only"], sent["p_row_max"], sent["p_sample_limit"] });
        }

        [Fact]
        public void SearchAhead_StatesCusip6sCusip9sAndIssuesExist()
        {
            var db = Fresh();
            db.Answer("emma.pkg_srchahead.by_state", Database.Table("common_name, state, oratext_score", R("Iowa", "IA", 12m), R("Idaho", "ID", null)));
            db.Answer("searchuser.pkg_srchahead.by_cusip6", Database.Table("cusip6", R("030370"), R("030371")));
            db.Answer("searchuser.pkg_srchahead.by_cusip9", Database.Table("cusip9", R("030370AB1")));
            // This existence check returns no rows; it answers only through p_y_n, where "Y" reads
            // as true.
            db.Answer("searchuser.pkg_qsearch.by_desc_exist").WithOutput("p_y_n", "Y");
            var dao = new QuickSearchDao();

            // A null oratext_score reads as a score of 0.
            Assert.Equal(new[] { "Iowa/IA/12", "Idaho/ID/0" }, dao.GetStates("I", 5).Select(s => s.StateName + "/" + s.StateCode + "/" + s.Score));
            Assert.Equal(new[] { "030370", "030371" }, dao.GetCusip6s("03037", 5).Select(c => c.Cusip6));
            Assert.Equal(new[] { "030370AB1" }, dao.GetCusip9s("030370A", 5).Select(c => c.Cusip9));
            Assert.True(dao.GetIssuesExist("GO"));
            Assert.Equal("03037/5", Sent("searchuser.pkg_srchahead.by_cusip6")["p_cusip_prefix"] + "/" + Sent("searchuser.pkg_srchahead.by_cusip6")["p_row_max"]);
            Assert.Equal("030370A", Sent("searchuser.pkg_srchahead.by_cusip9")["p_cusip_prefix"]);
            Assert.Equal("I", Sent("emma.pkg_srchahead.by_state")["p_keyword_list"]);
            Assert.Equal("GO", Sent("searchuser.pkg_qsearch.by_desc_exist")["p_keyword_list"]);
        }

        [Theory]
        [InlineData("750", 750)]
        [InlineData(null, 0)]
        public void SampleLimit_IsReadWithTheInlineConfigurationQuery(string value, int expected)
        {
            var db = Fresh();
            db.Answer(SampleLimitSql, value == null ? Database.Table("config_value") : Database.Table("config_value", R(value)));

            Assert.Equal(expected, new QuickSearchDao().GetSampleLimit());
            Assert.Equal(System.Data.CommandType.Text, Sent(SampleLimitSql).Type);
        }
    }
}
