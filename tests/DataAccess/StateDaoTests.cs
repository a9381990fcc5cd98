using System.Linq;
using Emma.Config;
using NorroRen.Business.DataAccess.DAO;
using Xunit;

namespace NorroRen.Tests.DataAccess
{
    // State lists.
    public class StateDaoTests
    {
        /// <summary>
        /// A null formal_name falls back to the state code in the formal-name list ("GU" stays
        /// "GU"). The 529 plan list gives an empty description instead.
        /// </summary>
        [Fact]
        public void StateListsReadCodesAndFormalNamesWithFallbackOnlyForTheEmmaList()
        {
            var db = Database.Instance;
            db.Reset();
            db.Answer("pkg_load_data.sp_get_state", Database.Table("state, formal_name", new object[] { "NY", "New York" }, new object[] { "GU", null }));
            db.Answer("pkg_load_data.sp_get_529_plan_state", Database.Table("state, formal_name", new object[] { "NV", null }));

            var dao = new StateDAO();
            Assert.Equal(new[] { "NY", "GU" }, dao.GetEmmaStateList());
            Assert.Equal(new[] { "New York", "GU" }, dao.GetFormalNameStateList().Select(s => s.StateDescription));
            var plan = dao.GetMfsStateList().Single();
            Assert.Equal("NV", plan.StateCode);
            Assert.Equal("", plan.StateDescription);

            var sent = db.SentTo("pkg_load_data.sp_get_state")[0];
            // Only the output cursor and the result are sent, so the list is never filtered by an
            // input.
            Assert.Equal(new[] { "p_state_list", "p_db_result" }, sent.Parameters.Select(p => p.Name));
        }
    }
}
