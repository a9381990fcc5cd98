// The library's example. It plays the web host's part: it puts a few rows into the stand-in database,
// hosts the stand-in S&P ratings service, and runs four jobs of different parts through the real classes'
// default constructors, printing what they return.
using System;
using System.Linq;
using Emma.Config;
using NorroRen.Business.DataAccess.DAO;
using NorroRen.Business.Domain;
using NorroRen.Business.Domain.Ratings;
using NorroRen.BusinessModel.Validation;
using SecurityMaster.Contracts.Snp;
using StandIns.Services;

namespace NorroRen.Example
{
    public static class Program
    {
        public static void Main()
        {
            // Every answer is set up before any job runs, since the jobs read them when called.
            var db = Database.Instance;
            db.Answer("pkg_load_data.sp_get_state",
                Database.Table("state, formal_name", new object[] { "NY", "New York" }, new object[] { "VA", "Virginia" }))
                .WithOutput("p_db_result", 0m);
            db.Answer("emma.pkg_dsa_queries.sp_get_ihome_issuer_issues",
                Database.Table("issue_id, dated_date, issue_desc, max_maturity_date, min_maturity_date, issue_type",
                    new object[] { "E1", new DateTime(2015, 6, 1), "GENERAL OBLIGATION BONDS 2015", new DateTime(2025, 6, 1), new DateTime(2016, 6, 1), "GO" },
                    new object[] { "E2", new DateTime(2021, 3, 15), "WATER REVENUE BONDS 2021", new DateTime(2051, 3, 15), new DateTime(2022, 3, 15), "REV" }));
            var snp = StandInHost.Start<SnpRatingsStandIn>();
            snp.Answer("GetDetailRatings", new[]
            {
                new SnpDetailRating { RatingTypeId = 130, Rating = "AA+", RatingDate = new DateTime(2022, 4, 1), MatOutlook = "Stable" },
                new SnpDetailRating { RatingTypeId = 131, Rating = "A-1+", RatingDate = new DateTime(2022, 4, 1) }
            });

            Console.WriteLine("States (StateDAO): " + string.Join(", ", new StateDAO().GetEmmaStateList()));

            Console.WriteLine("Issues of issuer I1 (IssuerHomePageProcessor):");
            // A fixed Today keeps the output the same on every run. Against it, E1's max maturity
            // of 06/01/2025 is past and E2's of 03/15/2051 is not.
            var processor = new IssuerHomePageProcessor { Today = new DateTime(2026, 12, 14) };
            foreach (var issue in processor.GetIssues("I1", "ORG"))
            {
                Console.WriteLine("  {0} {1}, dated {2:MM/dd/yyyy}, matured: {3}", issue.IssueId, issue.IssueDesc, issue.DatedDate, issue.IssueMaturedInd);
            }

            Console.WriteLine("S&P ratings of 64971XQM3 (SnpRatingsProcessor over SnpRatingWS):");
            foreach (var rating in new SnpRatingsProcessor().GetSnpRatings("64971XQM3"))
            {
                // A null rating prints as "-", and a null outlook prints nothing.
                Console.WriteLine("  {0}: {1}{2}", rating.RatingDescription, rating.Rating ?? "-", rating.Outlook == null ? "" : " (outlook " + rating.Outlook + ")");
            }

            // These differ only in the ninth digit, the check digit. The standard CUSIP rule
            // applied to 03783310 gives 0: the odd positions sum to 11, the doubled even positions
            // give digit sums of 19, the total is 30, and (10 − 30 mod 10) mod 10 = 0.
            foreach (var cusip in new[] { "037833100", "037833105" })
            {
                Console.WriteLine("CUSIP {0} is {1} (CusipValidator)", cusip, new CusipValidator(cusip).IsValid() ? "valid" : "not valid");
            }
        }
    }
}
