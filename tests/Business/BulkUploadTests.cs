using System.Linq;
using Emma.Config;
using NorroRen.Business.Domain;
using Xunit;
using static NorroRen.Tests.DataAccess.Kit;

namespace NorroRen.Tests.Business
{
    // Bulk CUSIP upload (pasted lists split into securities, issuer expansions and errors).
    public class BulkUploadTests
    {
        private const string PpColumns = "security_id, issue_id, issuer_name, issue_desc, dated_date, interest_rate, maturity_date, compl_call_date, issue_type";

        private static Database IssuerSecurities()
        {
            var db = Fresh();
            // The issuer rows combine into CUSIP-9s as cusip6 + issue + check digit, for example
            // "037833" + "20" + "9" = 037833209. The third row ("99", "1") is expected not to
            // reach the validated list.
            db.Answer("pkg_issuer.sp_get_issuer_securities_sm", Database.Table("issuer_desc_csb, state_code_csb, cusip_issuer, cusip_issue, issue_check",
                R("City of X", "NY", "037833", "10", "0"), R("City of X", "NY", "037833", "20", "9"), R("City of X", "NY", "037833", "99", "1")));
            return db;
        }

        [Fact]
        public void APastedListGivesSecuritiesTheIssuerExpansionAndErrorsByTrimmedInput()
        {
            IssuerSecurities();
            var delegator = new BulkUploadDelegator();

            // Semicolon, CR LF, '|', tab and comma all separate entries. " BAD " is trimmed before
            // it becomes an error key. The repeated 594918104 and the empty entries after ",," add
            // neither a security nor an error.
            delegator.ProcessSearchString("037833100;037833\r\n BAD |594918104\t594918104,,", true);

            Assert.Equal(new[] { "037833100", "037833209", "594918104" }, delegator.ValidatedCUSIP9s.OrderBy(c => c));
            var security = delegator.SubmitterSecurities.Single(s => s.Security.Cusip9 == "594918104").Security;
            Assert.Equal(new[] { "594918", "10", "4" }, new[] { security.Cusip6, security.CusipIssueCode, security.CusipCheckDigit });
            // A six-character entry counts as a CUSIP-6 and is expanded through the issuer
            // procedure.
            Assert.Equal(new[] { "037833" }, delegator.ValidatedCUSIP6s);
            Assert.Equal("City of X", delegator.IssuerWithSecuritiesList.Single().Issuer.IssuerName);
            Assert.Equal("Invalid CUSIP", delegator.ErrorDictionary["BAD"]);
            Assert.Single(delegator.ErrorDictionary);
            Assert.Equal("037833", Sent("pkg_issuer.sp_get_issuer_securities_sm")["p_cusip6"]);

            // Each call starts from empty lists. With the flag false, a CUSIP-6 becomes an error
            // instead of being expanded.
            delegator.ProcessSearchString("037833", false);
            Assert.Equal(new[] { "037833" }, delegator.ErrorDictionary.Keys);
            Assert.Empty(delegator.ValidatedCUSIP9s);
        }

        [Fact]
        public void TheRecordLimitStopsTheListAndHoldsOnlyForTheCallThatPassedIt()
        {
            IssuerSecurities();
            var delegator = new BulkUploadDelegator();

            // The limit is 2. 594918104 plus the two securities expanded from 037833 give 3 kept,
            // and 111111AA8 is not kept. The list stops once it passes the limit; it is not cut
            // back to the limit.
            delegator.ProcessSearchString("594918104,037833,111111AA8", true, 2);
            Assert.True(delegator.MaximumRecordsExceeded);
            Assert.Equal(3, delegator.ValidatedCUSIP9s.Count);

            // The next call, with a higher limit, clears the flag, so the flag describes only the
            // call that passed the limit.
            delegator.ProcessSearchString("594918104,111111AA8", true, 3);
            Assert.False(delegator.MaximumRecordsExceeded);
            Assert.Equal(2, delegator.ValidatedCUSIP9s.Count);
        }

        [Fact]
        public void ThePpListExpandsIssuersThroughTheSearchWithItsFiltersAndKeepsOnlyTheCusip()
        {
            var db = Fresh();
            // Both rows come back for 037833. The issuer lists both of them, but only 037833100
            // reaches ValidatedCUSIP9s.
            db.Answer("emma.pkg_dsa_queries_c9.sp_get_security_c9s_by_cusip6", Named(PpColumns, R("security_id", "037833100", "issue_id", "E1"), R("security_id", "0378331XX")));
            var delegator = new BulkUploadDelegatorPp();

            delegator.ProcessSearchString("594918104\n037833\nBAD", true, true, false);

            Assert.Equal(new[] { "037833100", "594918104" }, delegator.ValidatedCUSIP9s.OrderBy(c => c));
            // In this delegator a typed CUSIP-9 keeps only its CUSIP; Cusip6 stays null rather
            // than being split out.
            Assert.Null(delegator.SubmitterSecurities.Single(s => s.Security.Cusip9 == "594918104").Security.Cusip6);
            Assert.Equal(2, delegator.IssuerWithSecuritiesList.Single().SubmitterSecurities.Count);
            Assert.Equal(new[] { "BAD" }, delegator.ErrorDictionary.Keys);
            var sent = Sent("emma.pkg_dsa_queries_c9.sp_get_security_c9s_by_cusip6");
            // The two trailing flags of the call are sent as "Y"/"N" for p_excl_matured and
            // p_excl_compl_called.
            Assert.Equal(new object[] { "037833", "Y", "N" }, new[] { sent["p_cusip6s"], sent["p_excl_matured"], sent["p_excl_compl_called"] });

            // With limit 1 and three entries, exactly the first entry is kept. This differs from
            // BulkUploadDelegator, which ends up above its limit.
            delegator.ProcessSearchString("037833100,594918104,38259P508", false, 1);
            Assert.True(delegator.MaximumRecordsExceeded);
            Assert.Equal(new[] { "037833100" }, delegator.ValidatedCUSIP9s);
            delegator.ProcessSearchString("037833100,594918104", false);
            Assert.False(delegator.MaximumRecordsExceeded);
        }
    }
}
