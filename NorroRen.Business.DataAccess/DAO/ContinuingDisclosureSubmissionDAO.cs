/*
 * Reads continuing disclosure submissions, their disclosure categories, subcategories and linked
 * securities from the database through stored procedures. Every public method follows the same
 * steps: open a read connection, build a stored-procedure command with parameters bound by name
 * and a ref cursor output, run ExecuteReader on that cursor, and map each row into model objects.
 * The methods share no state apart from the feature switch and can be called in any order.
 * GetRecentSubmissionsByPrincipalTorrotoIds hands its open reader, positioned on the current row,
 * to GetDisclosureSubTypeList to build each submission's category entries.
 */
using System;
using System.Data;
using System.Linq;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Emma.Config;
using NorroRen.BusinessModel.Model;
using NorroRen.Business.DataAccess.TextMappers;

namespace NorroRen.Business.DataAccess.DAO
{
    /// <summary>
    /// Each method opens its own read connection and disposes it before returning. No connection is
    /// shared between calls.
    /// </summary>
    public class ContinuingDisclosureSubmissionDAO : IContinuingDisclosureSubmissionDAO
    {
        /// <summary>
        /// Only the submission lookup reads this switch.
        /// </summary>
        private IFeatureSetSwitch _featureSetSwitch;

        /// <summary>
        /// Stores the switch without a null check. A null switch only fails once
        /// GetSubmissionBySubmissionId has read a row and reaches the CDAudit check.
        /// </summary>
        public ContinuingDisclosureSubmissionDAO(IFeatureSetSwitch featureSetSwitch)
        {
            _featureSetSwitch = featureSetSwitch;
        }

        /// <summary>
        /// Chains to the switch constructor with a newly created FeatureSetSwitch, so callers that
        /// pass nothing still get a working switch.
        /// </summary>
        [ExcludeFromCodeCoverage]
        public ContinuingDisclosureSubmissionDAO() : this(new FeatureSetSwitch())
        {
        }

        /// <summary>
        /// Returns one submission or null. SubmissionId is copied from the argument, not read from
        /// the row. String columns that are null become the empty string, because DBNull's ToString
        /// returns an empty string.
        /// </summary>
        public ContinuingDisclosureSubmission GetSubmissionBySubmissionId(string submissionId)
        {
            ContinuingDisclosureSubmission submission = null;
            // The using block disposes the connection when the method returns or throws, so the
            // connection is not left open on failure.
            using (IDbConnection conn = Database.Instance.ReadConnection)
            {
                // The connection must be open before the command runs.
                conn.Open();
                using (IDbCommand cmd = conn.CreateCommand())
                {
                    /******** Add the stored procedure, parameters, and run **********/
                    cmd.CommandText = "pkg_cd_submission.sp_get_cd_submission";
                    // StoredProcedure makes CommandText a procedure name rather than SQL text.
                    cmd.CommandType = System.Data.CommandType.StoredProcedure;

                    // Parameters are matched by name, so the order of the Add calls below does not
                    // have to follow the procedure's signature.
                    cmd.BindByName(true);
                    cmd.AddParameter("p_submission_id", ODT.NVARCHAR2, submissionId);
                    // The procedure returns its rows through this ref cursor, and ExecuteReader
                    // reads from it.
                    cmd.AddOutputParameter("p_cd_submission_info", ODT.REFCURSOR);
                    cmd.AddOutputParameter("p_db_result", ODT.NUMBER);
                    /******** Parse the response / output **********/
                    using (var rdr = cmd.ExecuteReader())
                    {
                        // Only the first row is read. If the cursor is empty, the method returns
                        // null.
                        if (rdr.Read())
                        {
                            // Null columns are handled case by case. A null
                            // continuing_disclosure_type maps to ContinuingDisclosureType.None,
                            // and a null cusip9_workflow_path falls back to "KNOWCUSIP9". A null
                            // update_date_time reaches DateTime.Parse as the empty string, which
                            // throws a FormatException. CommercialPaperAcknowledgment is true only
                            // for the exact, case-sensitive text "Y", so "y" or a null column
                            // gives false.
                            submission = new ContinuingDisclosureSubmission
                            {
                                SubmissionId = submissionId,
                                TransactionId = rdr["transaction_id"].ToString(),
                                Type = rdr["submission_type"].ToString(),
                                Status = rdr["submission_status"].ToString(),
                                SubmissionMethod = rdr["transaction_method"].ToString(),
                                DisclosureType = rdr["continuing_disclosure_type"] == DBNull.Value ? ContinuingDisclosureType.None : ContinuingDisclosureTextMapper.MapDatabaseTextToDisclosureType(rdr["continuing_disclosure_type"].ToString()),
                                SubmittingPrincipalTorrotoId = rdr["principal_torroto_id"].ToString(),
                                UpdateDate = DateTime.Parse(rdr["update_date_time"].ToString()),
                                AssociatedSecurityType = rdr["cd_associated_security_type"].ToString(),
                                CommercialPaperAcknowledgment = rdr["cp_message_override_flag"].ToString().Equals("Y"),
                                Cusip9WorkflowPath = rdr["cusip9_workflow_path"] != DBNull.Value ? rdr["cusip9_workflow_path"].ToString() : "KNOWCUSIP9",
                                UserTorrotoId = rdr["user_torroto_id"].ToString(),
                                OriginalPublishDate = ValueParser.ParseDate(rdr["orig_submission_date"])
                            };

                            // Change tracking is read only while the "CDAudit" switch is on, and
                            // only when the cursor returns an updated_flag column, so a procedure
                            // without that column leaves IsModified at its default instead of
                            // failing the lookup.
                            if (_featureSetSwitch.IsEnabled("CDAudit") && DBUtil.ReaderContainsFieldName(rdr, "updated_flag"))
                            {
                               // The column value is compared to the string "Y" as an object, so a
                               // null column or any other text leaves IsModified false.
                               submission.IsModified = rdr["updated_flag"].Equals("Y");
                            }
                        }
                    }
                }
            }
            // Holds null when the cursor had no row, otherwise the mapped submission.
            return submission;
        }

        /// <summary>
        /// Static method that builds one ContinuingDisclosureData per cursor row for the
        /// submission. If the procedure returns no rows, the result is an empty list, not null.
        /// </summary>
        public static List<ContinuingDisclosureData> GetContinuingDisclosureData(string submissionId)
        {
            var documentListItems = new List<ContinuingDisclosureData>();
            using (IDbConnection conn = Database.Instance.ReadConnection)
            {
                conn.Open();
                using (IDbCommand cmd = conn.CreateCommand())
                {
                    /******** Add the stored procedure, parameters, and run **********/
                    cmd.CommandText = "pkg_cd_submission.sp_get_disclosure_category";
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.BindByName(true);
                    cmd.AddParameter("p_submission_id", ODT.NVARCHAR2, submissionId);
                    cmd.AddOutputParameter("p_cd_category_info", ODT.REFCURSOR);
                    cmd.AddOutputParameter("p_db_result", ODT.NUMBER);
                    /******** Parse the response / output **********/
                    using (var rdr = cmd.ExecuteReader())
                    {
                        while (rdr.Read())
                        {
                            
                            // PeriodType stays null when period_desc is null and is mapped only
                            // when text is present. Each date column is turned into a string
                            // before ValueParser.ParseDate sees it, so a null column arrives as
                            // the empty string. VoluntaryDisclosureFlag is true only for the exact
                            // text "Y".
                            var documentListItem = new ContinuingDisclosureData()
                            {
                                PeriodType = rdr["period_desc"] != DBNull.Value ? ContinuingDisclosureTextMapper.MapDatabaseTextToPeriodType(rdr["period_desc"].ToString()) : (ContinuingDisclosurePeriodType?)null,
                                AsOfDate = ValueParser.ParseDate(rdr["PERIOD_AS_OF_DATE"].ToString()),
                                BeginDate = ValueParser.ParseDate(rdr["PERIOD_FROM_DATE"].ToString()),
                                EndDate = ValueParser.ParseDate(rdr["PERIOD_TO_DATE"].ToString()),
                                DatedDate = ValueParser.ParseDate(rdr["DOCUMENT_DATED_DATE"].ToString()),
                                VoluntaryDisclosureFlag = rdr["VOLUNTARY_SUBMISSION_FLAG"].ToString().Equals("Y"),
                                OtherText = rdr["OTHER_DESC"].ToString(),
                                DisclosureSubType = ContinuingDisclosureTextMapper.MapDatabaseTextToDisclosureSubType(rdr["DISCLOSURE_CATEGORY"].ToString()),
                                DisclosureSubTypeText = rdr["DISCLOSURE_CATEGORY_TEXT"].ToString(),
                                DisclosureSubTypeShortText = rdr["DISCLOSURE_CATEGORY_SHORT"].ToString(),
                                CategoryActiveToDate = ValueParser.ParseDate(rdr["ACTIVE_TO_DATE"].ToString())
                            };
                            documentListItems.Add(documentListItem);
                        }
                    }
                }
            }
            return documentListItems;
        }

        /// <summary>
        /// Looks subcategories up by transaction id rather than submission id. Unlike the other
        /// lookups, this procedure takes no p_db_result parameter.
        /// </summary>
        public static List<CdSubcategory> GetCdSubcategories(string transactionId)
        {
            using (var conn = Database.Instance.ReadConnection)
            {
                conn.Open();
                using (var cmd = conn.CreateCommand())
                {
                    // Only the ref cursor output is registered, and ExecuteReader reads from it.
                    cmd.CommandText = "pkg_cd_submission.sp_get_subm_disc_subcats_v2";
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.BindByName(true);
                    cmd.AddParameter("p_transaction_id", ODT.NVARCHAR2, transactionId);
                    cmd.AddOutputParameter("p_data", ODT.REFCURSOR);

                    using (var rdr = cmd.ExecuteReader())
                    {
                        // An empty cursor returns an empty list, never null.
                        var cdSubcategories = new List<CdSubcategory>();
                        {
                            while (rdr.Read())
                            {
                                // The "as string" casts turn a null column into a null property,
                                // not the empty string that ToString gives in the other methods.
                                // DisplayOrder is 0 when the column is null or is not a decimal.
                                // The int cast drops any fraction, so 2.7 becomes 2, and a value
                                // outside the int range throws an OverflowException.
                                cdSubcategories.Add(new CdSubcategory
                                {
                                    DisclosureCategoryCode = rdr["disclosure_category_code"] as string,
                                    SubcategoryTypeCode = rdr["subcategory_type_code"] as string,
                                    SubcategoryTypeDesc = rdr["subcategory_type_desc"] as string,
                                    SubcategoryCode = rdr["subcategory_code"] as string,
                                    SubcategoryDesc = rdr["subcategory_desc"] as string,
                                    DisplayOrder = (int)(rdr["display_order"] as decimal? ?? 0)
                                });
                            }
                        }
                        // Returning inside the using blocks still disposes the reader, command and
                        // connection in that order.
                        return cdSubcategories;
                    }
                }
            }
        }

        /// <summary>
        /// Builds one Security per cusip row linked to the submission. The list is empty when the
        /// procedure returns no rows.
        /// </summary>
        public List<Security> GetContinuingDisclosureCusipsBySubmissionId(string submissionId)
        {
            var cusipList = new List<Security>();
            using (IDbConnection conn = Database.Instance.ReadConnection)
            {
                conn.Open();
                using (IDbCommand cmd = conn.CreateCommand())
                {
                    /******** Add the stored procedure, parameters, and run **********/
                    cmd.CommandText = "pkg_submission.sp_get_cusips_by_submission_id";
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.BindByName(true);
                    cmd.AddParameter("p_submission_id", ODT.NVARCHAR2, submissionId);
                    cmd.AddOutputParameter("p_cusip_list", ODT.REFCURSOR);
                    cmd.AddOutputParameter("p_db_result", ODT.NUMBER);
                    /******** Parse the response / output **********/
                    using (var rdr = cmd.ExecuteReader())
                    {
                        while (rdr.Read())
                        {
                            // Both maturity dates are parsed for every row. The first is
                            // preferred, and the second is used only when the first gives no date.
                            var tempMaturityDate = ValueParser.ParseDate(rdr["maturity_date_kbs"].ToString());
                            var maturityDateForPrimaryMarketCusip = ValueParser.ParseDate(rdr["maturity_date_csb"].ToString());
                            // MaturityDate example: if maturity_date_kbs is null and
                            // maturity_date_csb holds a date, the Security gets the csb date. If
                            // both hold dates, the kbs date wins.
                            cusipList.Add(new Security
                            {
                                Cusip9 = rdr["cusip"].ToString(),
                                Cusip6 = rdr["cusip_issuer"].ToString(),
                                MaturityDate = tempMaturityDate != null ? tempMaturityDate : maturityDateForPrimaryMarketCusip
                            });
                        }
                    }
                }
            }
            return cusipList;
        }

        /// <summary>
        /// Static method that takes no input and lists the disclosure categories returned by
        /// sp_get_disclosure_categories, one entry per row.
        /// </summary>
        public static List<ContinuingDisclosureData> GetAvailableDisclosureCategories()
        {
            var docCategoryList = new List<ContinuingDisclosureData>();
            using (IDbConnection conn = Database.Instance.ReadConnection)
            {
                conn.Open();
                using (IDbCommand cmd = conn.CreateCommand())
                {
                    /******** Add the stored procedure, parameters, and run **********/
                    cmd.CommandText = "pkg_cd_submission.sp_get_disclosure_categories";
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.BindByName(true);
                    cmd.AddOutputParameter("p_category_list", ODT.REFCURSOR);
                    cmd.AddOutputParameter("p_db_result", ODT.NUMBER);
                    /******** Parse the response / output **********/
                    using (var rdr = cmd.ExecuteReader())
                    {
                        while (rdr.Read())
                        {
                            // disclosure_category_code is stored raw and also mapped to the
                            // sub-type enum, so both forms come from the same column.
                            var cd = new ContinuingDisclosureData()
                            {
                                DisclosureSubTypeCode = rdr["disclosure_category_code"].ToString(),
                                DisclosureSubType = ContinuingDisclosureTextMapper.MapDatabaseTextToDisclosureSubType(rdr["disclosure_category_code"].ToString()),
                                DisclosureSubTypeText = rdr["disclosure_category_text"].ToString(),
                                DisclosureSubTypeShortText = rdr["disclosure_category_short"].ToString(),
                                Type = ContinuingDisclosureTextMapper.MapDatabaseTextToDisclosureType(rdr["disclosure_type"].ToString()),
                                Rule15c212Flag = rdr["rule_15c2_12_indicator"].Equals("Y") ? true : false,
                                DisplayOrder = int.Parse(rdr["display_order"].ToString())
                            };

                            docCategoryList.Add(cd);
                        }
                    }
                }
            }
            return docCategoryList;
        }

        /// <summary>
        /// Instance method whose row mapping matches GetAvailableDisclosureCategories field for
        /// field. Only the procedure, sp_all_disclosure_cats_v2, differs, so a column change may
        /// need to be made in both places.
        /// </summary>
        public List<ContinuingDisclosureData> GetAllDisclosureCategories()
        {
            var docCategoryList = new List<ContinuingDisclosureData>();
            using (IDbConnection conn = Database.Instance.ReadConnection)
            {
                conn.Open();
                using (IDbCommand cmd = conn.CreateCommand())
                {
                    /******** Add the stored procedure, parameters, and run **********/
                    cmd.CommandText = "pkg_cd_submission.sp_all_disclosure_cats_v2";
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.BindByName(true);
                    cmd.AddOutputParameter("p_category_list", ODT.REFCURSOR);
                    cmd.AddOutputParameter("p_db_result", ODT.NUMBER);
                    /******** Parse the response / output **********/
                    using (var rdr = cmd.ExecuteReader())
                    {
                        while (rdr.Read())
                        {
                            var cd = new ContinuingDisclosureData()
                            {
                                DisclosureSubTypeCode = rdr["disclosure_category_code"].ToString(),
                                DisclosureSubType = ContinuingDisclosureTextMapper.MapDatabaseTextToDisclosureSubType(rdr["disclosure_category_code"].ToString()),
                                DisclosureSubTypeText = rdr["disclosure_category_text"].ToString(),
                                DisclosureSubTypeShortText = rdr["disclosure_category_short"].ToString(),
                                Type = ContinuingDisclosureTextMapper.MapDatabaseTextToDisclosureType(rdr["disclosure_type"].ToString()),
                                Rule15c212Flag = rdr["rule_15c2_12_indicator"].Equals("Y") ? true : false,
                                DisplayOrder = int.Parse(rdr["display_order"].ToString())
                            };

                            docCategoryList.Add(cd);
                        }
                    }
                }
            }
            return docCategoryList;
        }
        /// <summary>
        /// Returns recent submissions for the given submitter ids, one per cursor row.
        /// disclosureCategoryMap is not used here and is passed unchanged to
        /// GetDisclosureSubTypeList for every row.
        /// </summary>
        public List<ContinuingDisclosureSubmission> GetRecentSubmissionsByPrincipalTorrotoIds(List<string> torrotoIds, Dictionary<string, SortedList<string, string>> disclosureCategoryMap, int noOfRows)
        {
            var submissionList = new List<ContinuingDisclosureSubmission>();
            using (IDbConnection conn = Database.Instance.ReadConnection)
            {
                conn.Open();
                using (IDbCommand cmd = conn.CreateCommand())
                {
                    /******** Add the stored procedure, parameters, and run **********/
                    cmd.CommandText = "pkg_cd_submission.sp_get_recent_submissions";
                    cmd.CommandType = System.Data.CommandType.StoredProcedure;

                    cmd.BindByName(true);
                    // All submitter ids travel in one string joined with "|", e.g. ["X","Y"]
                    // becomes "X|Y". An id that itself holds "|" would be read by the procedure as
                    // two ids, and an empty list sends the empty string.
                    cmd.AddParameter("p_torroto_id_list", ODT.NVARCHAR2, string.Join("|", torrotoIds));
                    // noOfRows is passed straight to the procedure as the row limit. Nothing here
                    // checks it for zero or negative values.
                    cmd.AddParameter("p_return_row_count", ODT.NUMBER, noOfRows);
                    // The procedure's rows come back through this ref cursor.
                    cmd.AddOutputParameter("p_submission_list", ODT.REFCURSOR);
                    cmd.AddOutputParameter("p_db_result", ODT.NUMBER);
                    /******** Parse the response / output **********/
                    using (var rdr = cmd.ExecuteReader())
                    {
                        while (rdr.Read())
                        {
                            // UpdateDate takes .Value from ValueParser.ParseDate without a check,
                            // so each row's update_date_time must parse to a date or the lookup
                            // fails.
                            var submission = new ContinuingDisclosureSubmission
                            {
                                SubmissionId = rdr["submission_id"].ToString(),
                                UpdateDate = ValueParser.ParseDate(rdr["update_date_time"]).Value,
                                SubmittingPrincipalTorrotoId = rdr["principal_torroto_id"].ToString(),
                                UpdateUser = rdr["user_id"].ToString(),
                                DisclosureOptions = GetDisclosureSubTypeList(rdr, disclosureCategoryMap)
                            };
                            submissionList.Add(submission);
                        }
                    }
                }
                // The list is returned from inside the connection's using block, so the connection
                // is disposed after the list is built.
                return submissionList;
            }
        }

        /// <summary>
        /// Accepts any IDataRecord positioned on a row that has a disclosure_category_list column,
        /// not just this class's reader.
        /// </summary>
        public List<ContinuingDisclosureData> GetDisclosureSubTypeList(IDataRecord reader, Dictionary<string, SortedList<string, string>> disclosureCategoryMap)
        {
            // The categories come back as one comma-separated column, e.g. "A,B" gives two
            // entries. An empty or null column still yields one entry holding the empty string,
            // never an empty list.
            var docCategoriesArray = reader["disclosure_category_list"].ToString().Split(',');
            // The split keeps empty and untrimmed parts. For example, "A,,B" yields "A", "", "B",
            // and "A, B" yields "A" and " B", and each part is looked up in the map as it stands.
            var docCategories = new List<string>(docCategoriesArray);

            // Only the short text is filled in on each entry, looked up through the caller's
            // category map. Every other ContinuingDisclosureData field stays at its default.
            return docCategories.Select(st => new ContinuingDisclosureData
            {
                DisclosureSubTypeShortText = ContinuingDisclosureTextMapper.MapDatabaseTextToShortString(st, disclosureCategoryMap)
            }).ToList();
        }
    }
}
