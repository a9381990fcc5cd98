/*
 * Reads short submissions and their transaction ids from stored procedures over read connections,
 * and builds a model object from each cursor row. Each lookup opens its own connection, binds
 * parameters by name and reads the returned cursor through a data reader. The using blocks dispose
 * the reader, command and connection in that order, even when a call throws. The cusip lookups
 * build on each other: the full list is filtered to published entries, and the first published
 * entry is returned as the latest one. A transaction id is found by an exact posting-time match
 * first, then by a one-second window that starts at the truncated second.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Emma.Config;
using NorroRen.BusinessModel.Model;

namespace NorroRen.Business.DataAccess.DAO
{
    /// <summary>
    /// No member keeps state between calls. GetShortSubmissionByTransactionId is the only instance
    /// method, so it is the only lookup that callers must reach through an object.
    /// </summary>
    public class ShortSubmissionDAO : IShortSubmissionDAO
    {
        /// <summary>
        /// Returns every submission the procedure finds for the identifier, instrument type and
        /// torroto id, in the order the cursor gives, with no status filter. The result is empty,
        /// never null, when nothing matches.
        /// </summary>
        internal static List<ShortSubmission> GetShortSubmissionsByCusip(string cusip, string instrumentType, string torrotoId)
        {
            var submissionList = new List<ShortSubmission>();
            
            using (var con = Database.Instance.ReadConnection)
            {
                con.Open();

                using (var cmd = con.CreateCommand())
                {
                    cmd.CommandText = "pkg_short.sp_verify_short_cusip";
                    cmd.CommandType = CommandType.StoredProcedure;
                    // Parameters are matched to the procedure by name, so the order of the
                    // AddParameter and AddOutputParameter calls does not have to follow the
                    // procedure's signature.
                    cmd.BindByName(true);
                    cmd.AddParameter("p_cusip", ODT.VARCHAR2, cusip);
                    cmd.AddParameter("p_instrument_type", ODT.VARCHAR2, instrumentType);
                    cmd.AddParameter("p_torroto_id", ODT.VARCHAR2, torrotoId);
                    cmd.AddOutputParameter("p_submission_list", ODT.RefCursor);
                    cmd.AddOutputParameter("p_db_result", ODT.Int32);

                    using (var reader = cmd.ExecuteReader())
                    {
                        // Each Read moves to the next row of the submission cursor. The loop ends
                        // after the last row, and gives an empty list when the cursor is empty.
                        while (reader.Read())
                        {
                            // Only these four properties are filled, and every other property
                            // keeps its default. A null text column comes through ToString as an
                            // empty string, not as null.
                            ShortSubmission submission = new ShortSubmission()
                            {
                                SubmissionId = reader["submission_id"].ToString(),
                                Status = reader["submission_status"].ToString(),
                                DocumentTypeString = reader["document_type_label"].ToString(),
                                UpdateDate = ValueParser.ParseDate(reader["update_date_time"]).Value
                            };
                            submissionList.Add(submission);
                        }
                    }
                }
            }

            return submissionList;
        }

        /// <summary>
        /// Returns the first published submission in the order the procedure's cursor yields them,
        /// or null when none is published. "Latest" depends entirely on that order: rows
        /// [unpublished X, published A, published B] give A.
        /// </summary>
        public static ShortSubmission GetLatestShortSubmissionByCusip(string cusip, string instrumentType, string torrotoId)
        {
            List<ShortSubmission> submissionList = ShortSubmissionDAO.GetPublishedShortSubmissionsByCusip(cusip, instrumentType, torrotoId);

            return (submissionList.Count > 0) ? submissionList[0] : null;
        }

        public static List<ShortSubmission> GetPublishedShortSubmissionsByCusip(string cusip, string instrumentType, string torrotoId)
        {
            // FindAll builds a new list that keeps only entries whose status equals
            // SubmissionStatusType.PUBLISHED. No rows or no match gives an empty list, so the
            // Count check in GetLatestShortSubmissionByCusip is enough.
            return ShortSubmissionDAO.GetShortSubmissionsByCusip(cusip, instrumentType, torrotoId).FindAll(delegate(ShortSubmission s)
            {
                return s.Status == SubmissionStatusType.PUBLISHED;
            });
        }
				public static ShortSubmission GetLatestSubmissionBySubmissionIdAndTorrotoId(string submissionId, string principalTorrotoId)
        {
            // Stays null when the cursor returns no row, so callers must check for null. Only the
            // first row is read even if more come back, and only the id, status and instrument
            // type are filled.
            ShortSubmission submission = null;

            using (var con = Database.Instance.ReadConnection)
            {
                con.Open();

                using (var cmd = con.CreateCommand())
                {
                    cmd.CommandText = "pkg_short.sp_verify_short_submission";
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.BindByName(true);
                    cmd.AddParameter("p_submission_id", ODT.VARCHAR2, submissionId);
                    cmd.AddParameter("p_torroto_id", ODT.VARCHAR2, principalTorrotoId);
                    cmd.AddOutputParameter("p_submission_list", ODT.RefCursor);
                    cmd.AddOutputParameter("p_db_result", ODT.Int32);

                    using (var reader = cmd.ExecuteReader())
                    {
                        if (reader.Read())
                        {
                            submission = new ShortSubmission()
                            {
                                SubmissionId = reader["submission_id"].ToString(),
                                Status = reader["submission_status"].ToString(),
																InstrumentType = reader["short_instrument_type"].ToString()
                            };
                        }
                    }
                }
            }

            return submission;
        }

			 public ShortSubmission GetShortSubmissionByTransactionId(string transactionId)
        {
            // Null when no row matches the transaction id. When several rows come back, only the
            // first is turned into a submission.
            ShortSubmission submission = null;

            using (var con = Database.Instance.ReadConnection)
            {
                con.Open();

                using (var cmd = con.CreateCommand())
                {
                    cmd.CommandText = "pkg_short.sp_short_subscr_submission_nm";
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.BindByName(true);
                    cmd.AddParameter("p_transaction_id", ODT.VARCHAR2, transactionId);
                    cmd.AddOutputParameter("p_submission_list", ODT.RefCursor);
                    cmd.AddOutputParameter("p_db_result", ODT.Int32);
                    using (var reader = cmd.ExecuteReader())
                    {
                        if (reader.Read())
                        {
                            submission = new ShortSubmission();
                            submission.TransactionId = reader["transaction_id"].ToString();
                            submission.SubmissionId = reader["submission_id"].ToString();
                            submission.Status = reader["submission_status"].ToString();
                            submission.SubmittingPrincipalTorrotoId = reader["principal_torroto_id"].ToString();
                            submission.InstrumentType = reader["short_instrument_type"].ToString();
                            // Both flags are true only for the exact, case-sensitive string "Y".
                            // Values such as "y", "N", an empty string or a null column (whose
                            // ToString is empty) all give false.
                            submission.TransitionPeriodFlag = reader["transition_period_flag"].ToString().Equals("Y");
                            submission.DocumentNotAvailable = reader["unavailable_document_flag"].ToString().Equals("Y");
                            submission.UpdateDate = ValueParser.ParseDate(reader["update_date_time"]).Value;
                            submission.UpdateUser = reader["update_user"].ToString();
                            // The organization is created empty so callers can dereference it.
                            // Only the torroto id of the user data is filled from the row.
                            submission.EmmaTORROTOUserData = new EmmaTORROTOUserData();
                            submission.EmmaTORROTOUserData.Organization = new EmmaUserOrganization();
                            submission.EmmaTORROTOUserData.TorrotoId = reader["torroto_id"].ToString(); //TORROTO ID of user
                        }
                    }
                }
            }

            return submission;
        }

				public static List<SubscriptionTransactionIdentifier> GetTransactionsForDay(DateTime subscriptionDate)
        {
            // Each cursor row becomes one identifier. The list is empty, not null, when the
            // procedure returns no transactions for that date.
            List<SubscriptionTransactionIdentifier> SubscriptionTransactions=new List<SubscriptionTransactionIdentifier>();

            using (var con = Database.Instance.ReadConnection)
            {
                con.Open();
                using (var cmd = con.CreateCommand())
                {
                    cmd.CommandText = "pkg_short.sp_get_transactions_for_date";
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.BindByName(true);
                    cmd.AddParameter("p_subscription_date", ODT.DateTime, subscriptionDate);
                    cmd.AddOutputParameter("p_transaction_id_list", ODT.RefCursor);
                    cmd.AddOutputParameter("p_db_result", ODT.Int32);
                    using (var reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            // PostingDate is given the ParseDate result as it is, without the
                            // .Value that the other readers in this class take from it.
                            SubscriptionTransactions.Add(new SubscriptionTransactionIdentifier { SubmissionId = reader["submission_id"].ToString(),
                                TransactionId=reader["transaction_id"].ToString(), PostingDate = ValueParser.ParseDate(reader["update_date_time"])});
                        }
                    }
                }
            }
            return SubscriptionTransactions;
        }

        public static string GetTransactionId(string submissionId, DateTime postingDate)
        {
            // The exact lookup runs first. Its null result is the only signal that sends the
            // search to the one-second window, and null is returned when both lookups fail.
            string transactionId = GetTransactionIdBySubmissionIdPostingDateTime(submissionId, postingDate);

            if (transactionId == null)
            {
                // strip the milliseconds off of the source posting date
                var beginDateTime = new DateTime(postingDate.Year, postingDate.Month, postingDate.Day, postingDate.Hour, postingDate.Minute, postingDate.Second, 0);
                // add 1 second
                var endDateTime = beginDateTime.AddSeconds(1);
                // Example: a posting date of 14:05:09.750 gives a begin of 14:05:09.000 and an end
                // of 14:05:10.000. The seven-argument constructor drops every fraction of a second
                // and leaves the result's Kind unspecified.
                transactionId = ShortSubmissionDAO.GetTransactionIdByPostingDateTimeRange(submissionId, beginDateTime, endDateTime);
            }
            return transactionId;
        }

        //posting date was within a second of the transaction update date
        public static string GetTransactionIdByPostingDateTimeRange(string submissionId, DateTime beginDateTime,
            DateTime endDateTime)
        {
            // Null unless the procedure returns a row, and only the first row's transaction id is
            // used. Whether each end of the window is inclusive is decided inside the procedure.
            string transactionId = null;

            using (var con = Database.Instance.ReadConnection)
            {
                con.Open();

                using (var cmd = con.CreateCommand())
                {
                    cmd.CommandText = "pkg_table_subscription.sp_get_av_trans_date_range";
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.BindByName(true);
                    cmd.AddParameter("p_submission_id", ODT.VARCHAR2, submissionId);
                    // Both bounds are bound as DateTime, while the exact lookup binds its time as
                    // TimeStamp. Here the window already falls on whole seconds.
                    cmd.AddParameter("p_update_date_time_from", ODT.DateTime, beginDateTime);
                    cmd.AddParameter("p_update_date_time_to", ODT.DateTime, endDateTime);
                    cmd.AddOutputParameter("p_submission_info", ODT.RefCursor);
                    cmd.AddOutputParameter("p_db_result", ODT.Int32);

                    using (var reader = cmd.ExecuteReader())
                    {
                        if (reader.Read())
                        {
                            transactionId = reader["transaction_id"].ToString();
                        }
                    }
                }
            }

            return transactionId;
        }

        public static string GetTransactionIdBySubmissionIdPostingDateTime(string submissionId, DateTime postingDate)
        {
            // Null when no transaction matches exactly. GetTransactionId depends on this null to
            // fall back to the range search.
            string transactionId = null;

            using (var con = Database.Instance.ReadConnection)
            {
                con.Open();

                using (var cmd = con.CreateCommand())
                {
                    cmd.CommandText = "pkg_table_subscription.sp_get_short_transaction";
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.BindByName(true);
                    cmd.AddParameter("p_submission_id", ODT.VARCHAR2, submissionId);
                    // The posting time is bound as TimeStamp, unlike the DateTime bounds of the
                    // range search, and it is passed with its fraction of a second intact.
                    cmd.AddParameter("p_update_date_time", ODT.TimeStamp, postingDate);
                    cmd.AddOutputParameter("p_submission_info", ODT.RefCursor);
                    cmd.AddOutputParameter("p_db_result", ODT.Int32);

                    using (var reader = cmd.ExecuteReader())
                    {
                        if (reader.Read())
                        {
                            transactionId = reader["transaction_id"].ToString();
                        }
                    }
                }
            }

            return transactionId;
        }
    }
}
