/*
 * Reads the CUSIPs linked to a transaction through the pkg_short.sp_short_subscr_cusip procedure,
 * and turns each returned row into a SubmissionCUSIP carrying that row's transaction and
 * submission ids.
 */
using NorroRen.BusinessModel.Model;
using Emma.Config;
using System.Collections.Generic;



namespace NorroRen.Business.DataAccess.DAO
{
    /**
     * This class is the data access layer for the submission cusip table.
     * 
     * */
    public class ShortSubmissionCusipDAO
    {

        /// <summary>
        /// Static and stateless; each call opens its own read connection and closes it when the
        /// using block ends.
        /// </summary>
        public static List<SubmissionCUSIP> GetSubmissionCusips(string transactionId)
        {
            List<SubmissionCUSIP> subCusips = new List<SubmissionCUSIP>();

            using (var connection = Database.Instance.ReadConnection)
            {
                connection.Open();
                using (var command = connection.CreateCommand())
                {
                    command.CommandText = "pkg_short.sp_short_subscr_cusip";
                    command.CommandType = System.Data.CommandType.StoredProcedure;
                    command.BindByName(true);

                    command.AddParameter("p_transaction_id", ODT.Text, transactionId);                
                    command.AddOutputParameter("p_cusip_list", ODT.RefCursor);
                    command.AddOutputParameter("p_db_result", ODT.Varchar2);

                    using (var reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {

                            // Every CUSIP gets the fixed second argument "PUBLISHED" whatever the
                            // row holds; the cusip column goes into the constructor, and the two
                            // ids are set as properties afterwards.
                            SubmissionCUSIP cusip = new SubmissionCUSIP(reader["cusip"].ToString(), "PUBLISHED")
                            {
                                TransactionId = reader["transaction_id"].ToString(),
                                SubmissionId = reader["submission_id"].ToString()
                            };
                            subCusips.Add(cusip);
                        }
                    }
                }
            }

            // When the procedure returns no rows the result is an empty list, never null.
            return subCusips;
        }
    }
}
