/*
 * Loads the CUSIPs tied to one financial reporting transaction and returns them as SubmissionCUSIP
 * objects. It uses two stored procedures, each returning a cursor that is read row by row. The
 * detailed method fills submission id, transaction id, status, CUSIP and a maturity date chosen
 * from two columns. The subscription method fills only status and CUSIP and takes the transaction
 * id from its argument. Each method opens its own read connection and returns an empty list, never
 * null, when the cursor has no rows.
 */
using System;
using System.Collections.Generic;
using System.Data;
using NorroRen.BusinessModel.Model;
using Emma.Config;

namespace NorroRen.Business.DataAccess.DAO
{
    public class FinancialReportingCusipDAO
    {
        /// <summary>
        /// Returns one SubmissionCUSIP per row of the p_cusip_detail cursor for the given
        /// transaction.
        /// </summary>
        public static List<SubmissionCUSIP> GetFinancialReportingCusipsByTransactionId(string transactionId)
        {
            List<SubmissionCUSIP> cusips = new List<SubmissionCUSIP>();

            const string FUNCTION_NAME = "pkg_financial_report.sp_get_fnclrpt_cusip";

            using (IDbConnection database = Database.Instance.ReadConnection)
            {
                database.Open();
                using (IDbCommand cmd = database.CreateCommand())
                {
                    cmd.CommandText = FUNCTION_NAME;
                    cmd.CommandType = CommandType.StoredProcedure;
                    DbExt.BindByName(cmd, true);

                    DbExt.AddParameter(cmd, "p_transaction_id", ODT.VARCHAR2, transactionId);
                    DbExt.AddOutputParameter(cmd, "p_cusip_detail", ODT.Cursor);
                    DbExt.AddOutputParameter(cmd, "p_db_result", ODT.Int32);

                    using (IDataReader dr = cmd.ExecuteReader())
                    {
                        while (dr.Read())
                        {
                            SubmissionCUSIP submissionCusip = new SubmissionCUSIP();
                            submissionCusip.SubmissionId = dr["submission_id"].ToString();
                            submissionCusip.TransactionId = dr["transaction_id"].ToString();
                            submissionCusip.Status = dr["cusip_status"].ToString();
                            submissionCusip.ValidCUSIP9 = dr["cusip"].ToString();

                            // Both maturity columns are turned into strings before parsing, so a
                            // null column reaches ParseDate as an empty string.
                            DateTime? maturityDateKbs = ValueParser.ParseDate(dr["maturity_date_kbs"].ToString());
                            DateTime? maturityDateCsb = ValueParser.ParseDate(dr["maturity_date_csb"].ToString());

                            // The kbs date wins and the csb date is used only when kbs parses to
                            // null. For example, kbs null and csb set gives the csb date, and both
                            // null leaves MaturityDate null.
                            submissionCusip.MaturityDate = maturityDateKbs != null ? maturityDateKbs : maturityDateCsb;

                            cusips.Add(submissionCusip);
                        }
                    }
                }
            }

            return cusips;
        }

        /// <summary>
        /// A lighter variant that reads the p_cusip_list cursor and fills only status and CUSIP for
        /// each row.
        /// </summary>
        public static List<SubmissionCUSIP> GetFinancialReportingCusipsForSubscriptionByTransactionId(string transactionId)
        {
            List<SubmissionCUSIP> cusips = new List<SubmissionCUSIP>();

            const string FUNCTION_NAME = "pkg_financial_report.sp_subscription_cusip";

            using (IDbConnection database = Database.Instance.ReadConnection)
            {
                database.Open();
                using (IDbCommand cmd = database.CreateCommand())
                {
                    cmd.CommandText = FUNCTION_NAME;
                    cmd.CommandType = CommandType.StoredProcedure;
                    DbExt.BindByName(cmd, true);

                    DbExt.AddParameter(cmd, "p_transaction_id", ODT.VARCHAR2, transactionId);
                    DbExt.AddOutputParameter(cmd, "p_cusip_list", ODT.Cursor);
                    DbExt.AddOutputParameter(cmd, "p_db_result", ODT.Int32);

                    using (IDataReader dr = cmd.ExecuteReader())
                    {
                        while (dr.Read())
                        {
                            // TransactionId comes from the argument, not from a column, so every
                            // returned item carries the caller's value.
                            cusips.Add(new SubmissionCUSIP() { TransactionId = transactionId, Status = dr["cusip_status"].ToString(), ValidCUSIP9 = dr["cusip"].ToString() });
                        }
                    }
                }
            }

            return cusips;
        }
    }
}
