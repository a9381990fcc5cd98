/*
 * Loads historical PM submission data from the pkg_table_subscription stored procedures and maps
 * the returned cursor rows into Submission, SubmitterSecurity, Security, Issue and
 * CDUndertakingInfo objects. Each query method opens its own read connection, binds a transaction
 * id plus an issue id, document id or date, reads every row of the output cursor and then disposes
 * the connection. The composite loaders call the single-query methods and attach their results to
 * the Document, Submission or Issue passed in, so they change their arguments rather than return
 * values. Database state is only read here, never written.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NorroRen.BusinessModel.Model;
using System.Data;
using Emma.Config;

namespace NorroRen.Business.DataAccess.DAO
{
    /// <summary>
    /// Every method except GetNotUnderwrittenCusipsByTransactionId is static, so the class holds no
    /// state and each call stands on its own connection.
    /// </summary>
    public class HistoricalPMSubmissionDAO : IHistoricalPmSubmissionDao
    {
        /// <summary>
        /// Reads at most one row: the first cursor row fills a new Submission and any further rows
        /// are ignored. If the cursor is empty, the method returns null, so callers must check for
        /// null before using the result.
        /// </summary>
        public static Submission GetSubmissionByTransactionId(string transactionId)
        {
            Submission submission = null;

            // The using blocks dispose the reader, command and connection in reverse order, even
            // when reading a column throws partway through.
            using (IDbConnection conn = Database.Instance.ReadConnection)
            {
                conn.Open();

                using (IDbCommand cmd = conn.CreateCommand())
                {
                    cmd.CommandText = "pkg_table_subscription.sp_get_pm_submission";
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.BindByName();
                    cmd.AddParameter("p_transaction_id", ODT.VARCHAR, transactionId);
                    cmd.AddOutputParameter("p_submission_info", ODT.CURSOR);
                    cmd.AddOutputParameter("p_db_result", ODT.NUMBER);   // 0 = success, 1 = no data found, <0 = exception

                    using (IDataReader reader = cmd.ExecuteReader())
                    {
                        if (reader.Read())
                        {
                            submission = new Submission();
                            submission.SubmissionId = reader["submission_id"].ToString();
                            // The transaction id is copied from the argument rather than read from
                            // the row, so it matches exactly what the caller passed in.
                            submission.TransactionId = transactionId;
                            // The raw column object goes to ParseDate here, unlike the other
                            // parsers, which get ToString() text. Taking .Value of the result
                            // requires the parser to return a date for this column.
                            submission.UpdateDate = Emma.Config.ValueParser.ParseDate(reader["update_date_time"]).Value;
                            submission.Type = reader["submission_type"].ToString();
                            submission.Status = reader["submission_status"].ToString();
                            submission.OfferingType = reader["offering_type"].ToString();
                            // A database null becomes a real null here. Most other string columns
                            // go through ToString(), which turns DBNull into an empty string, so a
                            // null os_availability_status gives null while, for example, a null
                            // submission_type gives "".
                            submission.OsAvailabilityStatus = reader["os_availability_status"] == DBNull.Value ? null : reader["os_availability_status"].ToString();
                            submission.PosAvailabilityStatus = reader["pos_availability_status"] == DBNull.Value ? null : reader["pos_availability_status"].ToString();

                            submission.DocumentAvailabilityContact = reader["document_availability_contact"].ToString();
                            submission.UnderwriterSpread = Emma.Config.ValueParser.ParseDecimal(reader["uw_spread"].ToString());
                            submission.UnderwriterSpreadIndicator = reader["uw_spread_disclosure_ind"].ToString();
                            // Only an exact uppercase "Y" counts as true. Null (which becomes ""),
                            // "N", "y" or any other text yields false. The same rule applies to
                            // every "Y" flag in this file.
                            submission.MunicipalFundSecurityExemptionFlag = (reader["fee_exempt_mfs_flag"].ToString().Equals("Y"));
                            submission.OfferingExemptFromSECRule15c212UnderSectionD1iExemptionFlagLimitedOffering = (reader["fee_exempt_lo_flag"].ToString().Equals("Y"));
                            submission.OfferingLessThan1000000ExemptionFlag = (reader["fee_exempt_under_1mm_flag"].ToString().Equals("Y"));
                            submission.SecuritiesPutableLessThan9MonthsExemptionFlag = (reader["fee_exempt_putable_9mth_flag"].ToString().Equals("Y"));
                            submission.SecuritiesMatureLessThan9MonthsExemptionFlag = (reader["fee_exempt_mature_9mth_flag"].ToString().Equals("Y"));
                            submission.SecuritiesMatureLessThan2YearsDiscountFlag = (reader["fee_discount_mature_2yr_flag"].ToString().Equals("Y"));
                            submission.SecuritiesPutableLessThan2YearsDiscountFlag = (reader["fee_discount_putable_2yr_flag"].ToString().Equals("Y"));
                            submission.SubmittingPrincipalTorrotoId = reader["PRINCIPAL_TORROTO_ID"].ToString();
                            submission.UpdateUser = reader["update_user"].ToString();
                            submission.CommercialPaperAcknowledgment = (reader["cp_message_override_flag"].ToString().Equals("Y"));
                            submission.DocumentDisclosureOption = reader["document_disclosure_option"] == DBNull.Value ? null : reader["document_disclosure_option"].ToString();
                            submission.ExcludeRefundedIssueFlag = (reader["exclude_refunded_issue_flag"].ToString().Equals("Y"));
                            submission.ExcludeRefundingIssueFlag = (reader["exclude_refunding_issue_flag"].ToString().Equals("Y"));
                            submission.IssuerVoluntaryFlag = (reader["ISSUER_VOLUNTARY_FLAG"].ToString().Equals("Y"));
                        }
                    }
                }
            }

            return submission;
        }

        /// <summary>
        /// Each cursor row produces one SubmitterSecurity and one Security. The two are linked and
        /// appended in step, so the returned list and the securities out list have the same length.
        /// Position i in one corresponds to position i in the other.
        /// </summary>
        public static List<SubmitterSecurity> GetSubmitterSecuritiesByTransactionIdAndIssueId(string transactionId, string issueId, out List<Security> securities)
        {
            // Both lists start empty and are filled only by the loop, so no matching rows gives
            // two empty lists, never null.
            List<SubmitterSecurity> listOfSubmitterSecuritiesToReturn = new List<SubmitterSecurity>();

            // doubly assigned because of bizarre output parameter, better design would be to drop the output parameter and return a List<SubmitterSecurity> from this method
            securities = new List<Security>();

            using (IDbConnection conn = Database.Instance.ReadConnection)
            {
                conn.Open();

                using (IDbCommand cmd = conn.CreateCommand())
                {
                    cmd.CommandText = "pkg_table_subscription.sp_get_pm_submission_cusip";
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.BindByName();
                    cmd.AddParameter("p_transaction_id", ODT.VARCHAR, transactionId);
                    cmd.AddParameter("p_issue_id", ODT.VARCHAR, issueId);
                    cmd.AddOutputParameter("p_subm_cusip_list", ODT.CURSOR);
                    cmd.AddOutputParameter("p_db_result", ODT.NUMBER);   // 0 = success, 1 = no data found, <0 = exception

                    using (IDataReader reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            SubmitterSecurity submitterSecurity = new SubmitterSecurity()
                            {
                                CusipStatus = reader["underwritten_status"].ToString(),
                                OnRollup = (reader["rollup_flag"].ToString().Equals("Y")),
                                CusipId = reader["cusip_id"].ToString(),
                                TransactionId = reader["transaction_id"].ToString()
                            };

                            // The nested SnapshotValues initializer has no new. It sets members on
                            // the SnapshotValues object that Security already holds, so it relies
                            // on Security creating that object itself.
                            Security security = new Security()
                            {
                                Cusip9 = reader["cusip"].ToString(),
                                Cusip6 = reader["cusip_issuer"].ToString(),
                                CusipIssueCode = reader["cusip_issue"].ToString(),
                                CusipCheckDigit = reader["cusip_check_digit"].ToString(),
                                SnapshotValues =
                                {
                                    MaturityDateKbs = Emma.Config.ValueParser.ParseDate(reader["maturity_date_kbs"].ToString())
                                },
                                MaturityDate = Emma.Config.ValueParser.ParseDate(reader["maturity_date_user"].ToString()),
                                InitialOfferingPrice = Emma.Config.ValueParser.ParseDouble(reader["initial_offering_price"].ToString()),
                                MaturityPrincipalAmount = Emma.Config.ValueParser.ParseDecimal(reader["maturity_principal_amt"].ToString()),
                                MaturityDescription = reader["security_desc"].ToString()
                            };

                            // Snapshot fields are assigned after the initializer. This works the
                            // same way because they write into the same existing SnapshotValues
                            // instance.
                            security.SnapshotValues.FirstExecutionDateAndTime = Emma.Config.ValueParser.ParseDate(reader["first_execution_date_time"].ToString());
                            security.SnapshotValues.FirstExecutionTimeZone = reader["first_execution_time_zone"].ToString();

                            security.CouponKbs = Emma.Config.ValueParser.ParseDouble(reader["coupon_kbs"].ToString());
                            security.SnapshotValues.DatedDateKbs = Emma.Config.ValueParser.ParseDate(reader["dated_date_kbs"].ToString());
                            security.DatedDate = Emma.Config.ValueParser.ParseDate(reader["dated_date_user"].ToString());

                            security.InterestRateType = reader["interest_type"].ToString();

                            security.SnapshotValues.PrincipalAmount = Emma.Config.ValueParser.ParseDecimal(reader["principal_amt"].ToString());
                            security.SnapshotValues.PrincipalAmountInd = reader["principal_amt_ind"].ToString();

                            security.PutableFlag = reader["putable_flag"].ToString();
                            security.SettlementDate = Emma.Config.ValueParser.ParseDate(reader["settlement_date"].ToString());
                            security.SnapshotValues.FormalAwardSaleDateTime = Emma.Config.ValueParser.ParseDate(reader["formal_award_date_time"].ToString());
                            security.SnapshotValues.FormalAwardSaleTimeZone = reader["formal_award_time_zone"].ToString();

                            // Unlike the two refunded or unrefunded CUSIP columns that follow, an
                            // empty or null original CUSIP becomes null instead of "". Callers can
                            // test it against null while the others need an empty-string check.
                            security.OriginalCusip9OfRefundedSecurity = string.IsNullOrEmpty(reader["refunded_original_cusip"].ToString()) ? null : reader["refunded_original_cusip"].ToString();
                            security.NewCusip9OfRefundedSecurity = reader["refunded_new_cusip"].ToString();
                            security.NewCusip9OfUnrefundedBalance = reader["unrefunded_new_cusip"].ToString();
                            security.ParValueUnderwritten = Emma.Config.ValueParser.ParseDecimal(reader["par_value_underwritten"].ToString());

                            security.InterestRate = Emma.Config.ValueParser.ParseDouble(reader["interest_rate"].ToString());

                            // The same Security instance is referenced from the SubmitterSecurity
                            // and from the securities out list. A change made through one
                            // reference is therefore seen through the other.
                            submitterSecurity.Security = security;

                            listOfSubmitterSecuritiesToReturn.Add(submitterSecurity);
                            securities.Add(security);
                        }
                    }
                }
            }

            return listOfSubmitterSecuritiesToReturn;
        }

        /// <summary>
        /// Returns every G-32 declaration row for the transaction and issue. Splitting the results
        /// between issuer and obligated persons is left to AddCDUndertakingsToIssue.
        /// </summary>
        public static List<CDUndertakingInfo> GetG32DisclosureDeclarationList(string transactionId, string issueId)
        {
            var listOfCDUndertakings = new List<CDUndertakingInfo>();

            using (IDbConnection conn = Database.Instance.ReadConnection)
            {
                conn.Open();

                using (IDbCommand cmd = conn.CreateCommand())
                {
                    cmd.CommandText = "pkg_table_subscription.sp_get_pm_g32_declaration";
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.BindByName();
                    cmd.AddParameter("p_transaction_id", ODT.VARCHAR, transactionId);
                    cmd.AddParameter("p_issue_id", ODT.VARCHAR, issueId);
                    cmd.AddOutputParameter("p_g32_info", ODT.CURSOR);
                    cmd.AddOutputParameter("p_db_result", ODT.NUMBER);   // 0 = success, 1 = no data found, <0 = exception

                    using (IDataReader reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            // Enum.Parse throws if provider_type is null (ToString gives "") or is
                            // not a CDUndertakingProviderType member name or number. One such row
                            // stops the whole load with an exception.
                            var cdUndertaking = new CDUndertakingInfo()
                            {
                                FilingOnDay = Emma.Config.ValueParser.ParseInteger(reader["filing_on_day"].ToString()),
                                FilingOnMonth = Emma.Config.ValueParser.ParseInteger(reader["filing_on_month"].ToString()),
                                FiscalYearEndDay = Emma.Config.ValueParser.ParseInteger(reader["fiscal_year_end_day"].ToString()),
                                FiscalYearEndMonth = Emma.Config.ValueParser.ParseInteger(reader["fiscal_year_end_month"].ToString()),
                                FilingAfterFiscalCount = Emma.Config.ValueParser.ParseInteger(reader["filing_after_fiscal_count"].ToString()),
                                FilingAfterFiscalUnits = reader["filing_after_fiscal_units"].ToString(),
                                Name = reader["disclosure_provider_text"].ToString(),
                                ProviderType = (CDUndertakingProviderType)Enum.Parse(typeof(CDUndertakingProviderType), reader["provider_type"].ToString())
                            };

                            // No filtering happens here, so several rows with the same provider
                            // type all end up in the list.
                            listOfCDUndertakings.Add(cdUndertaking);
                        }
                    }
                }
            }

            return listOfCDUndertakings;
        }

        // remember, these are ALL cusips related to the transaction, no association to a particular issue id happens
        // to the user, this appears to be all CUSIPs the user communicates to the broker-dealer are not underwritten
        public List<string> GetNotUnderwrittenCusipsByTransactionId(string transactionId)
        {
            // Instance version of the lookup. It runs the same procedure as the static
            // GetNotUnderwrittenCUSIPsByTransactionId below and returns the same list. Each row
            // adds its cusip column, with null becoming "".
            List<string> listToReturn = new List<string>();

            using (IDbConnection conn = Database.Instance.ReadConnection)
            {
                conn.Open();

                using (IDbCommand cmd = conn.CreateCommand())
                {
                    cmd.CommandText = "pkg_table_subscription.sp_get_pm_notuw_related_cusip";
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.BindByName();
                    cmd.AddParameter("p_transaction_id", ODT.VARCHAR, transactionId);
                    cmd.AddOutputParameter("p_notuw_cusip_list", ODT.CURSOR);
                    cmd.AddOutputParameter("p_db_result", ODT.NUMBER);   // 0 = success, 1 = no data found, <0 = exception

                    using (IDataReader reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            listToReturn.Add(reader["cusip"].ToString());
                        }
                    }
                }
            }

            return listToReturn;
        }

        // remember, these are ALL cusips related to the transaction, no association to a particular issue id happens
        // to the user, this appears to be all CUSIPs the user communicates to the broker-dealer are not underwritten
        [Obsolete("please use GetNotUnderwrittenCusipsByTransactionId")]
        public static List<string> GetNotUnderwrittenCUSIPsByTransactionId(string transactionId)
        {
            // Identical in behaviour to the instance method above apart from being static.
            List<string> listToReturn = new List<string>();

            using (IDbConnection conn = Database.Instance.ReadConnection)
            {
                conn.Open();

                using (IDbCommand cmd = conn.CreateCommand())
                {
                    cmd.CommandText = "pkg_table_subscription.sp_get_pm_notuw_related_cusip";
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.BindByName();
                    cmd.AddParameter("p_transaction_id", ODT.VARCHAR, transactionId);
                    cmd.AddOutputParameter("p_notuw_cusip_list", ODT.CURSOR);
                    cmd.AddOutputParameter("p_db_result", ODT.NUMBER);   // 0 = success, 1 = no data found, <0 = exception

                    using (IDataReader reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            listToReturn.Add(reader["cusip"].ToString());
                        }
                    }
                }
            }

            return listToReturn;
        }

        /// <summary>
        /// Unlike the other two-key methods here, this one takes issueId before transactionId, so
        /// callers must pass arguments in that order.
        /// </summary>
        public static List<string> GetRemarketedCusips(string issueId, string transactionId)
        {
            var remarketedCusips = new List<string>();

            using (IDbConnection conn = Database.Instance.ReadConnection)
            {
                conn.Open();

                using (IDbCommand cmd = conn.CreateCommand())
                {
                    cmd.CommandText = "pkg_table_subscription.sp_get_pm_remarketing_cusip";
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.BindByName();
                    cmd.AddParameter("p_issue_id", ODT.VARCHAR, issueId);
                    cmd.AddParameter("p_transaction_id", ODT.VARCHAR, transactionId);
                    cmd.AddOutputParameter("p_remarketing_list", ODT.CURSOR);
                    cmd.AddOutputParameter("p_db_result", ODT.NUMBER);   // 0 = success, 1 = no data found, <0 = exception

                    using (IDataReader reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            remarketedCusips.Add(reader["cusip"].ToString());
                        }
                    }
                }
            }

            return remarketedCusips;
        }

        /// <summary>
        /// For each issue row tied to the document, builds an Issue, loads its securities through a
        /// separate connection and query, and adds it to document.RefundingIssues. The nested query
        /// runs while this method's reader is still open. The same issue is added to
        /// submission.RefundingIssues only when the submission does not already contain that issue
        /// id.
        /// </summary>
        public static void LoadAndAssociateARDRefundingIssueRelationships(Document document, Submission submission)
        {
            using (IDbConnection conn = Database.Instance.ReadConnection)
            {
                conn.Open();

                using (IDbCommand cmd = conn.CreateCommand())
                {
                    cmd.CommandText = "pkg_table_subscription.sp_get_pm_submission_doc_issue";
                    cmd.BindByName();
                    cmd.AddParameter("p_document_id", ODT.VARCHAR, document.DocumentId);
                    cmd.AddParameter("p_transaction_id", ODT.VARCHAR, document.TransactionId);
                    cmd.AddOutputParameter("p_doc_issue_list", ODT.CURSOR);
                    cmd.AddOutputParameter("p_db_result", ODT.NUMBER);   // 0 = success, 1 = no data found, <0 = exception
                    cmd.CommandType = CommandType.StoredProcedure;

                    using (IDataReader reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            // The id used for the duplicate check is read straight from the
                            // cursor. The securities lookup below uses the ids on the built Issue
                            // instead.
                            string issueIdForUseInCheckingIfRefundingIssueAlreadyExistsOnSubmission = reader["issue_id"].ToString();
                            // IssueDAO.BuildIssue reads the current row of this reader, so it must
                            // run inside the loop before reader.Read() advances.
                            Issue refundingIssue = IssueDAO.BuildIssue(reader);

                            List<Security> securities;
                            // The out list is assigned to Securities on the next line, which keeps
                            // Issue.SubmitterSecurities and Issue.Securities parallel, as
                            // GetSubmitterSecuritiesByTransactionIdAndIssueId returns them.
                            refundingIssue.SubmitterSecurities = GetSubmitterSecuritiesByTransactionIdAndIssueId(refundingIssue.TransactionId, refundingIssue.IssueId, out securities);
                            refundingIssue.Securities = securities;
                            // The document always receives every refunding issue it mentions, with
                            // no duplicate check, so only the submission list is deduplicated.
                            document.RefundingIssues.Add(refundingIssue);

                            // only add the refunding if there is not one already on the submission.  for 1009218, 
                            // since we had 4 documents porting data to 1 submission, we had a Refunding issue being
                            // ported over 4 times, and therefore on the resulting submissoin, the UI had refdunding
                            // issue listed 4 distinct times.  we just need to ignore the subsequent documents that mention the same refunding issue
                            // that we found from the first document
                            if (!submission.ContainsRefundingIssue(issueIdForUseInCheckingIfRefundingIssueAlreadyExistsOnSubmission))
                            {
                                // When several documents for one submission name the same
                                // refunding issue, the first document processed supplies the
                                // instance kept on the submission. Later documents still hold
                                // their own separate Issue objects.
                                submission.RefundingIssues.Add(refundingIssue);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the cusip column of every row for one document and relationship type, with null
        /// values becoming "". An empty cursor gives an empty list.
        /// </summary>
        private static List<string> LoadAndAssociateARDCUSIPRelationshipsHelper(Document document, string cusipRelationshipType)
        {
            List<string> results = new List<string>();

            using (IDbConnection conn = Database.Instance.ReadConnection)
            {
                conn.Open();

                using (IDbCommand cmd = conn.CreateCommand())
                {
                    cmd.CommandText = "pkg_table_subscription.sp_get_pm_submission_doc_cusip";
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.BindByName();
                    cmd.AddParameter("p_document_id", ODT.VARCHAR, document.DocumentId);
                    cmd.AddParameter("p_transaction_id", ODT.VARCHAR, document.TransactionId);
                    cmd.AddParameter("p_cusip_type", ODT.VARCHAR, cusipRelationshipType);
                    cmd.AddOutputParameter("p_doc_cusip_list", ODT.CURSOR);
                    cmd.AddOutputParameter("p_db_result", ODT.NUMBER);   // 0 = success, 1 = no data found, <0 = exception

                    using (IDataReader reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                            results.Add(reader["cusip"].ToString());
                    }

                    // Returning from inside the using blocks still disposes the command and the
                    // connection.
                    return results;
                }
            }
        }

        /// <summary>
        /// Makes two separate database calls and replaces both document lists outright, so any
        /// values already in those lists are discarded rather than merged.
        /// </summary>
        public static void LoadAndAssociateARDDocCusipRelationships(Document document)
        {
            // The type strings "REFUNDED_ORIGINAL" and "REFUNDING" are passed as p_cusip_type and
            // select which relationship rows come back.
            document.OriginalCUSIP9OfRefundedSecurities = LoadAndAssociateARDCUSIPRelationshipsHelper(document, "REFUNDED_ORIGINAL");
            document.OriginalCUSIP9OfRefundingSecurities = LoadAndAssociateARDCUSIPRelationshipsHelper(document, "REFUNDING");
        }

        /// <summary>
        /// Loads the issue's G-32 declarations by transaction id and issue.IssueId, then
        /// distributes them onto the issue with AddCDUndertakingsToIssue.
        /// </summary>
        public static void BindCDUndertakingDetailsWithIssue(string transactionId, Issue issue)
        {
            List<CDUndertakingInfo> listOfCDUndertakingInfo = GetG32DisclosureDeclarationList(transactionId, issue.IssueId);

            AddCDUndertakingsToIssue(issue, listOfCDUndertakingInfo);
        }

        /// <summary>
        /// Routes each undertaking by provider type and leaves the other issue fields untouched. It
        /// expects issue.ObligatedPersonCDUndertakingInfo to already be a list, because it only
        /// calls Add on it.
        /// </summary>
        public static void AddCDUndertakingsToIssue(Issue issue, List<CDUndertakingInfo> cdUndertakingInfoList)
        {
            foreach (CDUndertakingInfo cdUndertakingInfo in cdUndertakingInfoList)
            {
                // IssuerCDUndertakingInfo holds a single value, so with two ISSUER entries the
                // later one in list order overwrites the earlier.
                if (cdUndertakingInfo.ProviderType == CDUndertakingProviderType.ISSUER)
                {
                    issue.IssuerCDUndertakingInfo = cdUndertakingInfo;
                }
                else if (cdUndertakingInfo.ProviderType == CDUndertakingProviderType.PERSON)
                {
                    // PERSON entries accumulate. Calling this twice with the same list adds each
                    // person entry twice. Provider types other than ISSUER and PERSON are skipped.
                    issue.ObligatedPersonCDUndertakingInfo.Add(cdUndertakingInfo);
                }
            }
        }

        /// <summary>
        /// Returns the TRANSACTION_ID of every row the procedure gives back for the supplied date,
        /// in cursor order. No rows gives an empty list.
        /// </summary>
        public static List<string> GetTransactionsForDay(DateTime dateToRetrieve)
        {
            var listOfTransactionIds = new List<string>();

            using (IDbConnection conn = Database.Instance.ReadConnection)
            {
                conn.Open();

                using (IDbCommand cmd = conn.CreateCommand())
                {
                    cmd.CommandText = "pkg_table_subscription.sp_get_pm_transactions";
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.BindByName();
                    // The whole DateTime, including any time part, is bound as a DATE parameter.
                    // How the procedure matches it to a day is decided in the database.
                    cmd.AddParameter("p_submission_date", ODT.DATE, dateToRetrieve);
                    cmd.AddOutputParameter("p_transaction_list", ODT.CURSOR);
                    cmd.AddOutputParameter("p_db_result", ODT.NUMBER);   // 0 = success, 1 = no data found, <0 = exception

                    using (IDataReader reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            listOfTransactionIds.Add(reader["TRANSACTION_ID"].ToString());
                        }
                    }
                }
            }

            return listOfTransactionIds;
        }
    }
}
