using System;
using System.Collections.Generic;
using System.Linq;
using Emma.Config;
using NorroRen.Business.DataAccess.DAO;
using NorroRen.BusinessModel.Model.SearchTablePopulation;
using Xunit;

namespace NorroRen.Tests.DataAccess
{
    // The CUSIP-9 search table (SecurityC9DAO, DsaSearchPpDao.GetSecurityC9sByCusip6).
    public class SecurityC9DaoTests
    {
        private const string BaseColumns = "security_id, ISSUE_ID, MATURITY_DATE, MATURITY_MMYY, INTEREST_RATE, PRINCIPAL_AMOUNT, PRINCIPAL_AMOUNT_SRC, INITIAL_OFFERING_PRICE, INITIAL_OFFERING_PRICE_SRC, ISSUE_DESC, ISSUE_DESC_LEGAL, ISSUER_NAME_LEGAL, ISSUER_NAME, STATE, CUSIP6, PROCEEDS_PURPOSE, SECURED_BY, INTEREST_TYPE, INSURED, CLOSING_DATE, CLOSING_DATE_SRC, DATED_DATE, ISSUE_HASH";

        [Fact]
        public void OneRecordIsReadWithItsRatingsOrIsNull()
        {
            Kit.EnUs();
            var db = Database.Instance;
            db.Reset();
            // The first lookup is answered with a full row and the second with an empty table,
            // which reads as null.
            db.Answer("pkg_SECURITY_C9.sp_GetDataPK", Kit.Named(BaseColumns + ", FINLRPT_DAYS_AFTER_FISCAL_YE, SNP_LT_RATING, SNP_LT_RATING_CODE, FITCH_LT_RATING, FITCH_LT_RATING_CODE",
                Kit.R("security_id", "037833100", "ISSUE_ID", "E1", "MATURITY_DATE", Kit.D(2030, 6, 1), "INTEREST_RATE", 4.25m, "PRINCIPAL_AMOUNT", 1500000m,
                    "PRINCIPAL_AMOUNT_SRC", 2m, "STATE", "NY", "ISSUE_HASH", SecurityDaoTests.Hash, "FINLRPT_DAYS_AFTER_FISCAL_YE", 180m, "SNP_LT_RATING", "AA", "SNP_LT_RATING_CODE", 3m)));
            db.Answer("pkg_SECURITY_C9.sp_GetDataPK", Database.Table(BaseColumns));
            var dao = new SecurityC9DAO();

            var c9 = dao.GetSecurityC9("037833100");

            // A rating column absent from the row reads as an empty string, and an absent code as
            // null. Numbers come back as doubles and integer codes as ints.
            Assert.Equal(new object[] { "037833100", "E1", "NY", SecurityDaoTests.Hash, "AA", "" }, new object[] { c9.SecurityId, c9.IssueId, c9.State, c9.IssueHash, c9.SnpLTRating, c9.FitchLTRating });
            Assert.Equal(new double?[] { 4.25, 1500000 }, new[] { c9.InterestRate, c9.PrincipalAmount });
            Assert.Equal(new int?[] { 2, 180, 3, null }, new[] { c9.PrincipalAmountSrc, c9.FinlrptDaysAfterFiscalYear, c9.SnpLTRatingCode, c9.FitchLTRatingCode });
            Assert.Equal(Kit.D(2030, 6, 1), c9.MaturityDate);
            Assert.Equal("037833100", db.SentTo("pkg_SECURITY_C9.sp_GetDataPK")[0]["p_SECURITY_ID"]);
            Assert.Null(dao.GetSecurityC9("594918104"));
        }

        [Theory]
        [InlineData(0)]
        [InlineData(-1)]
        public void InsertingSendsTheRecordAndAcceptsOnlyZeroOrMinusOne(int rc)
        {
            var db = Database.Instance;
            db.Reset();
            // Calls are answered in turn: first with the theory's code, then with 7. Only 0 and -1
            // are returned; any other result throws.
            db.Answer("pkg_SECURITY_C9.sp_InsertData").WithOutput("p_db_result", (decimal)rc);
            db.Answer("pkg_SECURITY_C9.sp_InsertData").WithOutput("p_db_result", 7m);
            var c9 = new SecurityC9 { SecurityId = "037833100", IssueId = "E1", InterestRate = 4.25, SnpLTRatingCode = 3, IssueHash = SecurityDaoTests.Hash };

            Assert.Equal(rc, new SecurityC9DAO().InsertSecurityC9(c9));
            var sent = db.SentTo("pkg_SECURITY_C9.sp_InsertData")[0];
            Assert.Equal(new object[] { "037833100", "E1", 4.25, 3, SecurityDaoTests.Hash }, new[] { sent["p_SECURITY_ID"], sent["p_ISSUE_ID"], sent["p_INTEREST_RATE"], sent["P_SNP_LT_RATING_CODE"], sent["p_ISSUE_HASH"] });
            // The rate, amount and price carry decimals, so none is bound as an integer.
            Assert.Equal(new[] { ODT.Decimal, ODT.Decimal, ODT.Decimal }, new[] { "p_INTEREST_RATE", "p_PRINCIPAL_AMOUNT", "p_INITIAL_OFFERING_PRICE" }.Select(n => sent.Parameters.Single(p => p.Name == n).Type).ToArray());
            Assert.Throws<DAOException>(() => new SecurityC9DAO().InsertSecurityC9(c9));
        }

        [Theory]
        [InlineData("pkg_security_C9.sp_get_securities_for_cusips", "p_cusip_list", 300)]
        [InlineData("pkg_security_C9.SP_SECURITIES_FOR_ISSUE_IDS", "P_ISSUE_ID_LIST", 100)]
        [InlineData("pkg_security_C9.SP_SECURITIES_FOR_CUSIP6S", "P_CUSIP_LIST", 300)]
        [InlineData("pkg_security_C9.sp_securities_for_issue_hash", "p_issue_hash_list", 100)]
        public void BatchReadsSendPipeListsOfTheDefaultSizeAndSortBySecurityId(string procedure, string parameter, int batch)
        {
            var db = Database.Instance;
            db.Reset();
            db.Answer(procedure, Kit.Named(BaseColumns, Kit.R("security_id", "S2"), Kit.R("security_id", "S1")));
            var dao = new SecurityC9DAO();
            var calls = new Dictionary<string, Func<List<string>, List<SecurityC9>>>
            {
                { "p_cusip_list", l => dao.GetSecurityC9ForCusipList(l) }, { "P_ISSUE_ID_LIST", l => dao.GetSecurityC9ForIssueIds(l) },
                { "P_CUSIP_LIST", l => dao.GetSecurityC9ForCusip6s(l) }, { "p_issue_hash_list", l => dao.GetSecurityC9ForIssueHash(l) }
            };
            // One key more than the batch size forces exactly two calls: a full batch and a batch
            // of one. The batch size is 300 for CUSIP lists and 100 for issue ids and hashes.
            var keys = Enumerable.Range(0, batch + 1).Select(i => "K" + i).ToList();

            var rows = calls[parameter](keys);

            var sent = db.SentTo(procedure);
            Assert.Equal(new[] { batch, 1 }, sent.Select(s => ((string)s[parameter]).Split('|').Length));
            // Each call is answered with S2 then S1, and the combined result is sorted by security
            // id.
            Assert.Equal(new[] { "S1", "S1", "S2", "S2" }, rows.Select(r => r.SecurityId));
            // A null list returns an empty result without calling the procedure, so the call count
            // stays 2.
            Assert.Empty(calls[parameter](null));
            Assert.Equal(2, db.SentTo(procedure).Count);
        }

        [Fact]
        public void AllRecordsAndTheCusip6LookupOfTheSearchPages()
        {
            var db = Database.Instance;
            db.Reset();
            db.Answer("pkg_security_C9.sp_GetDataAll", Kit.Named(BaseColumns, Kit.R("security_id", "S1", "CUSIP6", "037833")));
            db.Answer("emma.pkg_dsa_queries_c9.sp_get_security_c9s_by_cusip6", Kit.Named("security_id, issue_id, issuer_name, issue_desc, dated_date, interest_rate, maturity_date, compl_call_date, issue_type",
                Kit.R("security_id", "037833100", "issue_id", "E1", "interest_rate", 4.25m, "compl_call_date", Kit.D(2025, 1, 1))));

            Assert.Equal("037833", new SecurityC9DAO().GetAllSecurityC9().Single().Cusip6);
            // The CUSIP-6 list is sent pipe-joined, and the two flags as "Y" and "N". This lookup
            // keeps the interest rate as a decimal.
            var c9 = new DsaSearchPpDao().GetSecurityC9sByCusip6(new List<string> { "037833", "594918" }, true, false).Single();

            Assert.Equal(new object[] { "037833100", "E1", 4.25m, Kit.D(2025, 1, 1) }, new object[] { c9.SecurityId, c9.IssueId, c9.InterestRate, c9.CompletelyCalledDate });
            var sent = db.SentTo("emma.pkg_dsa_queries_c9.sp_get_security_c9s_by_cusip6")[0];
            Assert.Equal(new object[] { "037833|594918", "Y", "N" }, new[] { sent["p_cusip6s"], sent["p_excl_matured"], sent["p_excl_compl_called"] });
        }
    }
}
