/*
 * Reads G37 submission records and dealer id and alias lookups through stored procedures in the
 * pkg_g37 package, mapping each returned row into a model list. Every public method repeats one
 * sequence: open a read connection, create a stored-procedure command, turn on binding by name,
 * add the inputs and a ref-cursor output, then call ExecuteReader and read rows until none remain.
 * Search and GetLatestSubmissions share FillSubmission, which reads mixed-case column names and
 * converts through text. The two dealer searches map lowercase columns inline with "as" casts. The
 * class has no fields, so calls share no state of their own.
 */
using Emma.Config;
using NorroRen.BusinessModel.Model.G37;
using System;
using System.Collections.Generic;
using System.Data;

namespace NorroRen.Business.DataAccess.DAO
{
    public class G37SearchDAO : IG37SearchDAO
    {
        public List<G37ResultModel> Search(G37SearchModel model)
        {
            List<G37ResultModel> submissionList = new List<G37ResultModel>();

            // The using block disposes the connection even when the procedure call throws. Open
            // must happen before ExecuteReader.
            using (IDbConnection connection = Database.Instance.ReadConnection)
            {
                connection.Open();

                using (IDbCommand command = connection.CreateCommand())
                {
                    command.CommandText = "pkg_g37.sp_get_g37_submissions_adv_nm";
                    command.CommandType = CommandType.StoredProcedure;
                    // Binding by name matches each parameter to the procedure argument with the
                    // same name, so the order of the AddParameter calls below does not matter, but
                    // every name must match exactly.
                    DbExt.BindByName(command, true);
                    // ToUpper is called on both dealer ids, so a null in either field throws
                    // NullReferenceException before the database is reached. DealerSearchWithAlias
                    // sends the same two fields unchanged.
                    DbExt.AddParameter(command, "p_dealer", ODT.VARCHAR2, model.SelectedDealerTorrotoId.ToUpper());
                    DbExt.AddParameter(command, "p_torroto_id", ODT.VARCHAR2, model.EnteredDealerTorrotoId.ToUpper());
                    DbExt.AddParameter(command, "p_form_type1", ODT.VARCHAR2, model.FormType1);
                    DbExt.AddParameter(command, "p_form_type2", ODT.VARCHAR2, model.FormType2);
                    DbExt.AddParameter(command, "p_qtr_from", ODT.NUMBER, model.QuarterFrom);
                    DbExt.AddParameter(command, "p_qtr_to", ODT.NUMBER, model.QuarterTo);
                    DbExt.AddParameter(command, "p_rcv_date_start", ODT.DATE, model.ReceivedStart);
                    DbExt.AddParameter(command, "p_rcv_date_end", ODT.DATE, model.ReceivedEnd);
                    // This procedure spells the flag p_isG37x, while the dealer searches use
                    // p_is_g37x. With binding by name, each spelling must match its own procedure.
                    DbExt.AddParameter(command, "p_isG37x", ODT.NUMBER, model.IgnoreSubmissionPeriodCriteria);
                    DbExt.AddOutputParameter(command, "p_search_info", ODT.REF_CURSOR);
                    DbExt.AddOutputParameter(command, "p_db_result", ODT.NUMBER);
                    // The rows read here are the rows of the p_search_info ref cursor. The method
                    // does not read the p_db_result output.
                    using (IDataReader reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            var submission = new G37ResultModel();
                            FillSubmission(reader, submission);
                            submissionList.Add(submission);
                        }
                    }
                }
            }
            // When the cursor returns no rows, the result is an empty list, not null.
            return submissionList;
        }

        /// <summary>
        /// Passes noOfRecords unchanged as p_record_count and maps the rows with FillSubmission,
        /// the same way as Search.
        /// </summary>
        public List<G37ResultModel> GetLatestSubmissions(int noOfRecords)
        {
            List<G37ResultModel> submissionList = new List<G37ResultModel>();

            using (IDbConnection connection = Database.Instance.ReadConnection)
            {
                connection.Open();

                using (IDbCommand command = connection.CreateCommand())
                {
                    command.CommandText = "pkg_g37.sp_get_g37_default_subms_nm";
                    command.CommandType = CommandType.StoredProcedure;
                    DbExt.BindByName(command, true);
                    DbExt.AddParameter(command, "p_record_count", ODT.NUMBER, noOfRecords);
                    DbExt.AddOutputParameter(command, "p_search_info", ODT.REF_CURSOR);
                    DbExt.AddOutputParameter(command, "p_db_result", ODT.NUMBER);
                    using (IDataReader reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            G37ResultModel submission = new G37ResultModel();
                            FillSubmission(reader, submission);
                            submissionList.Add(submission);
                        }
                    }
                }
            }
            return submissionList;
        }

        /// <summary>
        /// Unlike the inline mappings in the dealer searches, this method reads mixed-case column
        /// names. ToString on a database null gives an empty string, so every string property ends
        /// up as "" rather than null for a null column.
        /// </summary>
        private static void FillSubmission(IDataRecord reader, G37ResultModel result)
        {
            result.DocumentId = reader["DocumentID"].ToString();
            result.MSRBID = reader["MSRBID"].ToString();
            // ParseDate runs twice on the same value. When it returns null, DateReceived keeps
            // whatever value the new model already had.
            if (ValueParser.ParseDate(reader["ReceivedDate"]) != null)
            {
                result.DateReceived = ValueParser.ParseDate(reader["ReceivedDate"]);
            }
            // Year and Quarter go through text. A NUMBER such as 2023 becomes "2023" and then
            // 2023. A null column becomes "", and Convert.ToInt32("") throws FormatException, so
            // both columns must hold whole numbers in every row.
            result.Year = Convert.ToInt32(reader["ReportYear"].ToString());
            result.Quarter = Convert.ToInt32(reader["ReportQuarter"].ToString());
            result.FormType = reader["FormType"].ToString();
            result.TransactionID = reader["TransactionID"].ToString();
            result.SubmissionID = reader["SubmissionID"].ToString();
            result.FileID = reader["File_Id"].ToString();
            result.FilePath = reader["File_Path"].ToString();
            result.FileName = reader["File_Name"].ToString();
        }

        /// <summary>
        /// Sends partialName to the procedure as given. No upper-casing or trimming is done, and no
        /// result code is read back.
        /// </summary>
        public List<G37IterativeSearchResult> IterativeDealerAliasSearch(string partialName)
        {
            List<G37IterativeSearchResult> result = new List<G37IterativeSearchResult>();

            using (IDbConnection connection = Database.Instance.ReadConnection)
            {
                connection.Open();

                using (IDbCommand command = connection.CreateCommand())
                {
                    command.CommandText = "pkg_g37.sp_iter_search_dealer_alias";
                    command.CommandType = CommandType.StoredProcedure;
                    DbExt.BindByName(command, true);
                    DbExt.AddParameter(command, "p_name", ODT.VARCHAR2, partialName);
                    DbExt.AddOutputParameter(command, "p_data", ODT.REF_CURSOR);
                    using (IDataReader reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            // The "as string" cast yields null for a database null, so TorrotoId
                            // and AliasName can be null.
                            result.Add(new G37IterativeSearchResult
                            {
                                TorrotoId = reader["torroto_id"] as string,
                                AliasName = reader["alias_name"] as string
                            });
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Returns the ids that the procedure reports as having filings, taken from the
        /// principal_torroto_id column.
        /// </summary>
        public List<string> GetTorrotoIdsThatHaveG37Submissions(List<string> torrotoIds)
        {
            // Each returned id is added in cursor order. An id that appears twice in the cursor
            // appears twice in the list.
            List<string> result = new List<string>();

            using (IDbConnection connection = Database.Instance.ReadConnection)
            {
                connection.Open();

                using (IDbCommand command = connection.CreateCommand())
                {
                    command.CommandText = "pkg_g37.sp_get_torroto_ids_with_g37_subm";
                    command.CommandType = CommandType.StoredProcedure;
                    DbExt.BindByName(command, true);
                    // The ids are joined into one pipe-separated string, for example ["A1", "B2"]
                    // becomes "A1|B2". An empty list sends "", and a null list throws
                    // ArgumentNullException.
                    DbExt.AddParameter(command, "p_torroto_ids", ODT.VARCHAR2, string.Join("|", torrotoIds));
                    DbExt.AddOutputParameter(command, "p_data", ODT.REF_CURSOR);
                    using (IDataReader reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            // A null principal_torroto_id adds a null entry to the list rather
                            // than being skipped.
                            result.Add(reader["principal_torroto_id"] as string);
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Searches by an explicit id list, joined the same way as in
        /// GetTorrotoIdsThatHaveG37Submissions. It takes no dealer text or typed id from the
        /// model.
        /// </summary>
        public List<G37ResultModel> DealerSearchWithTorrotoIds(G37SearchModel model, List<string> torrotoIds)
        {
            // The result list is returned from inside the nested using blocks. Returning still
            // disposes the reader, the command and the connection, in that order.
            using (IDbConnection connection = Database.Instance.ReadConnection)
            {
                connection.Open();

                using (IDbCommand command = connection.CreateCommand())
                {
                    command.CommandText = "pkg_g37.sp_g37_search_nm";
                    command.CommandType = CommandType.StoredProcedure;
                    DbExt.BindByName(command, true);
                    // Only the joined id string identifies dealers here. The form-type, quarter,
                    // date and flag filters are copied from the model exactly as in Search.
                    DbExt.AddParameter(command, "p_torroto_ids", ODT.VARCHAR2, string.Join("|", torrotoIds));
                    DbExt.AddParameter(command, "p_form_type1", ODT.VARCHAR2, model.FormType1);
                    DbExt.AddParameter(command, "p_form_type2", ODT.VARCHAR2, model.FormType2);
                    DbExt.AddParameter(command, "p_qtr_from", ODT.NUMBER, model.QuarterFrom);
                    DbExt.AddParameter(command, "p_qtr_to", ODT.NUMBER, model.QuarterTo);
                    DbExt.AddParameter(command, "p_rcv_date_start", ODT.DATE, model.ReceivedStart);
                    DbExt.AddParameter(command, "p_rcv_date_end", ODT.DATE, model.ReceivedEnd);
                    DbExt.AddParameter(command, "p_is_g37x", ODT.NUMBER, model.IgnoreSubmissionPeriodCriteria);
                    DbExt.AddOutputParameter(command, "p_data", ODT.REF_CURSOR);
                    using (IDataReader reader = command.ExecuteReader())
                    {
                        List<G37ResultModel> result = new List<G37ResultModel>();
                        while (reader.Read())
                        {
                            // DateReceived becomes null when received_date is null. For Year and
                            // Quarter, the value must arrive as decimal: a null, or a different
                            // numeric type, leaves the nullable empty, and .Value then throws
                            // InvalidOperationException. The int cast drops any fraction, so 4.0m
                            // becomes 4.
                            result.Add(new G37ResultModel
                            {
                                DocumentId = reader["document_id"] as string,
                                MSRBID = reader["principal_torroto_id"] as string,
                                DateReceived = reader["received_date"] as System.DateTime?,
                                Year = (int)(reader["report_period_year"] as decimal?).Value,
                                Quarter = (int)(reader["report_period_qtr"] as decimal?).Value,
                                FormType = reader["form_type"] as string,
                                TransactionID = reader["transaction_id"] as string,
                                SubmissionID = reader["submission_id"] as string, 
                                FileID = reader["file_id"] as string,
                                FilePath = reader["file_path"] as string,
                                FileName = reader["file_name"] as string
                            });
                        }
                        return result;
                    }
                }
            }
        }

        /// <summary>
        /// Searches by dealer text and typed id, with the same filter parameters as
        /// DealerSearchWithTorrotoIds.
        /// </summary>
        public List<G37ResultModel> DealerSearchWithAlias(G37SearchModel model)
        {
            using (IDbConnection connection = Database.Instance.ReadConnection)
            {
                connection.Open();

                using (IDbCommand command = connection.CreateCommand())
                {
                    command.CommandText = "pkg_g37.sp_g37_search_by_alias_nm";
                    command.CommandType = CommandType.StoredProcedure;
                    DbExt.BindByName(command, true);
                    // The selected dealer and typed id are passed without ToUpper, so a null field
                    // is sent as is instead of throwing, and no case change is made.
                    DbExt.AddParameter(command, "p_dealer_text", ODT.VARCHAR2, model.SelectedDealerTorrotoId);
                    DbExt.AddParameter(command, "p_torroto_id", ODT.VARCHAR2, model.EnteredDealerTorrotoId);
                    DbExt.AddParameter(command, "p_form_type1", ODT.VARCHAR2, model.FormType1);
                    DbExt.AddParameter(command, "p_form_type2", ODT.VARCHAR2, model.FormType2);
                    DbExt.AddParameter(command, "p_qtr_from", ODT.NUMBER, model.QuarterFrom);
                    DbExt.AddParameter(command, "p_qtr_to", ODT.NUMBER, model.QuarterTo);
                    DbExt.AddParameter(command, "p_rcv_date_start", ODT.DATE, model.ReceivedStart);
                    DbExt.AddParameter(command, "p_rcv_date_end", ODT.DATE, model.ReceivedEnd);
                    DbExt.AddParameter(command, "p_is_g37x", ODT.NUMBER, model.IgnoreSubmissionPeriodCriteria);

                    // Only the p_data cursor is declared as output. This procedure has no
                    // p_db_result parameter.
                    DbExt.AddOutputParameter(command, "p_data", ODT.REF_CURSOR);
                    using (IDataReader reader = command.ExecuteReader())
                    {
                        // The row mapping is the same as in DealerSearchWithTorrotoIds. A column
                        // rename must be made in both places.
                        List<G37ResultModel> result = new List<G37ResultModel>();
                        while (reader.Read())
                        {
                            result.Add(new G37ResultModel
                            {
                                DocumentId = reader["document_id"] as string,
                                MSRBID = reader["principal_torroto_id"] as string,
                                DateReceived = reader["received_date"] as System.DateTime?,
                                Year = (int)(reader["report_period_year"] as decimal?).Value,
                                Quarter = (int)(reader["report_period_qtr"] as decimal?).Value,
                                FormType = reader["form_type"] as string,
                                TransactionID = reader["transaction_id"] as string,
                                SubmissionID = reader["submission_id"] as string,
                                FileID = reader["file_id"] as string,
                                FilePath = reader["file_path"] as string,
                                FileName = reader["file_name"] as string
                            });
                        }
                        // Returns an empty list when the cursor has no rows. The disposal order on
                        // return is the same as in DealerSearchWithTorrotoIds.
                        return result;
                    }
                }
            }
        }
    }
}
