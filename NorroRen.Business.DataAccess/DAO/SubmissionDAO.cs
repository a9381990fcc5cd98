/*
 * Reads submissions and their issues through stored procedures in the pkg_submission package. Each
 * method opens its own read connection from Database.Instance, binds parameters by name, and
 * disposes the connection, command and reader when it returns. The two instance methods map rows
 * from a ref cursor output. The static verify method reads scalar output parameters instead,
 * checks the p_db_result code, and turns its yes/no flag outputs into issue and security type
 * codes through the two private helpers.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using Emma.Config;
using NorroRen.BusinessModel.Model;
using NorroRen.BusinessModel.Model.ROP;

namespace NorroRen.Business.DataAccess.DAO
{
	/// <summary>
	/// Holds no fields. Each call builds and tears down its own connection, so calls share no state
	/// with each other.
	/// </summary>
	public class SubmissionDAO : ISubmissionDAO
	{
		/// <summary>
		/// Only the first row of the p_submission_info cursor is mapped; when the cursor is empty
		/// the method returns null.
		/// </summary>
		public Submission GetSubmissionBySubmissionId(string submissionId)
		{
			Submission result = null;
			using (IDbConnection readConnection = Database.Instance.ReadConnection)
			{
				readConnection.Open();
				using (IDbCommand dbCommand = readConnection.CreateCommand())
				{
					dbCommand.CommandText = "pkg_submission.sp_get_submission";
					dbCommand.CommandType = CommandType.StoredProcedure;
					// With binding by name, parameters are matched to the procedure's arguments by
					// name, so the order of the Add calls below need not follow the procedure
					// signature.
					dbCommand.BindByName(true);
					dbCommand.AddParameter("p_submission_id", ODT.VARCHAR2, submissionId);
					dbCommand.AddOutputParameter("p_submission_info", ODT.REFCURSOR);
					dbCommand.AddOutputParameter("p_db_result", ODT.NUMBER);
					// The rows read here come from the REFCURSOR output parameter, which the
					// reader exposes as its result set.
					using (IDataReader dataReader = dbCommand.ExecuteReader())
					{
						if (dataReader.Read())
						{
							// Each flag is true only for an exact, case-sensitive "Y". "y", "N" or
							// DBNull (whose ToString is empty) all give false. Only the three
							// availability and disclosure columns map DBNull to null; the other
							// text columns get an empty string. UpdateDate calls .Value, so it
							// throws if ParseDate yields no value, while
							// FirstTransactionUpdateDate stays nullable.
							result = new Submission
							{
								SubmissionId = submissionId,
								TransactionId = dataReader["transaction_id"].ToString(),
								UpdateDate = ValueParser.ParseDate(dataReader["update_date_time"]).Value,
								Type = dataReader["submission_type"].ToString(),
								Status = dataReader["submission_status"].ToString(),
								OfferingType = dataReader["offering_type"].ToString(),
								OsAvailabilityStatus = ((dataReader["os_availability_status"] == DBNull.Value) ? null : dataReader["os_availability_status"].ToString()),
								PosAvailabilityStatus = ((dataReader["pos_availability_status"] == DBNull.Value) ? null : dataReader["pos_availability_status"].ToString()),
								DocumentAvailabilityContact = dataReader["document_availability_contact"].ToString(),
								UnderwriterSpread = ValueParser.ParseDecimal(dataReader["uw_spread"].ToString()),
								UnderwriterSpreadIndicator = dataReader["uw_spread_disclosure_ind"].ToString(),
								MunicipalFundSecurityExemptionFlag = dataReader["fee_exempt_mfs_flag"].ToString().Equals("Y", StringComparison.Ordinal),
								OfferingExemptFromSECRule15c212UnderSectionD1iExemptionFlagLimitedOffering = dataReader["fee_exempt_lo_flag"].ToString().Equals("Y", StringComparison.Ordinal),
								OfferingLessThan1000000ExemptionFlag = dataReader["fee_exempt_under_1mm_flag"].ToString().Equals("Y", StringComparison.Ordinal),
								SecuritiesPutableLessThan9MonthsExemptionFlag = dataReader["fee_exempt_putable_9mth_flag"].ToString().Equals("Y", StringComparison.Ordinal),
								SecuritiesMatureLessThan9MonthsExemptionFlag = dataReader["fee_exempt_mature_9mth_flag"].ToString().Equals("Y", StringComparison.Ordinal),
								SecuritiesMatureLessThan2YearsDiscountFlag = dataReader["fee_discount_mature_2yr_flag"].ToString().Equals("Y", StringComparison.Ordinal),
								SecuritiesPutableLessThan2YearsDiscountFlag = dataReader["fee_discount_putable_2yr_flag"].ToString().Equals("Y", StringComparison.Ordinal),
								SubmittingPrincipalTorrotoId = dataReader["PRINCIPAL_TORROTO_ID"].ToString(),
								UpdateUser = dataReader["update_user"].ToString(),
								CommercialPaperAcknowledgment = dataReader["cp_message_override_flag"].ToString().Equals("Y", StringComparison.Ordinal),
								FirstTransactionUpdateDate = ValueParser.ParseDate(dataReader["initial_submission_date"]),
								DocumentDisclosureOption = ((dataReader["document_disclosure_option"] == DBNull.Value) ? null : dataReader["document_disclosure_option"].ToString()),
								ExcludeRefundedIssueFlag = dataReader["exclude_refunded_issue_flag"].ToString().Equals("Y", StringComparison.Ordinal),
								ExcludeRefundingIssueFlag = dataReader["exclude_refunding_issue_flag"].ToString().Equals("Y", StringComparison.Ordinal),
								IssuerVoluntaryFlag = dataReader["ISSUER_VOLUNTARY_FLAG"].ToString().Equals("Y", StringComparison.Ordinal)
							};
						}
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Returns an empty list, not null, when the cursor has no rows. Each row is built by
		/// IssueDAO.BuildIssue and then given the two submission-specific fields below.
		/// </summary>
		public List<Issue> GetSubmissionIssuesByTransactionId(string transactionId)
		{
			List<Issue> list = new List<Issue>();
			using (IDbConnection readConnection = Database.Instance.ReadConnection)
			{
				readConnection.Open();
				using (IDbCommand dbCommand = readConnection.CreateCommand())
				{
					dbCommand.CommandText = "pkg_submission.sp_get_submission_issues";
					dbCommand.CommandType = CommandType.StoredProcedure;
					dbCommand.BindByName(true);
					dbCommand.AddParameter("p_transaction_id", ODT.VARCHAR2, transactionId);
					dbCommand.AddOutputParameter("p_issue_list", ODT.REFCURSOR);
					dbCommand.AddOutputParameter("p_db_result", ODT.NUMBER);
					using (IDataReader dataReader = dbCommand.ExecuteReader())
					{
						while (dataReader.Read())
						{
							Issue issue = IssueDAO.BuildIssue(dataReader);
							// Records whether a closing date came back from the database, since
							// ExpectedClosingDate may be changed on the object later.
							issue.ClosingDateExistedOnIssue = issue.ExpectedClosingDate.HasValue;
							string text = dataReader["retail_order_period_flag"].ToString();
							// An empty or DBNull flag leaves RetailOrderPeriod null. Any other
							// value creates one, with RetailOrderPeriodExists true only for "Y",
							// so "N" gives an object with false.
							if (!string.IsNullOrEmpty(text))
							{
								issue.RetailOrderPeriod = new RetailOrderPeriod
								{
									RetailOrderPeriodExists = text.Equals("Y", StringComparison.Ordinal)
								};
							}
							list.Add(issue);
						}
					}
				}
			}
			return list;
		}

		/// <summary>
		/// All results come back as scalar output parameters, so the command runs with
		/// ExecuteNonQuery and no reader.
		/// </summary>
		public static Submission VerifySubmissionBySubmissionIdAndTorrotoId(string submissionId, string torrotoId)
		{
			Submission result = null;
			using (IDbConnection readConnection = Database.Instance.ReadConnection)
			{
				readConnection.Open();
				using (IDbCommand dbCommand = readConnection.CreateCommand())
				{
					dbCommand.CommandText = "pkg_submission.sp_verify_submission_id";
					dbCommand.CommandType = CommandType.StoredProcedure;
					dbCommand.BindByName(true);
					dbCommand.AddParameter("p_submission_id_in", ODT.VARCHAR2, submissionId);
					dbCommand.AddParameter("p_torroto_id", ODT.VARCHAR2, torrotoId);
					// The text outputs are sized at 15 characters, and the flag outputs below at
					// 1.
					DbParameter offeringIdParameter = dbCommand.AddOutputParameter("p_offering_id", ODT.VARCHAR2, 15);
					DbParameter submissionIdParameter = dbCommand.AddOutputParameter("p_submission_id", ODT.VARCHAR2, 15);
					DbParameter statusParameter = dbCommand.AddOutputParameter("p_submission_status", ODT.VARCHAR2, 15);
					DbParameter typeParameter = dbCommand.AddOutputParameter("p_submission_type", ODT.VARCHAR2, 15);
					DbParameter flag529Parameter = dbCommand.AddOutputParameter("p_529_flag", ODT.VARCHAR2, 1);
					DbParameter otherMfsFlagParameter = dbCommand.AddOutputParameter("p_othermfs_flag", ODT.VARCHAR2, 1);
					DbParameter commercialPaperFlagParameter = dbCommand.AddOutputParameter("p_commercial_paper_flag", ODT.VARCHAR2, 1);
					DbParameter nonCusipFlagParameter = dbCommand.AddOutputParameter("p_noncusip_flag", ODT.VARCHAR2, 1);
					DbParameter dbResultParameter = dbCommand.AddOutputParameter("p_db_result", ODT.NUMBER);
					dbCommand.ExecuteNonQuery();
					decimal? num = DbExt.AsDecimal(dbResultParameter);
					// Codes 0 and 100 pass. A null result also throws, because a lifted != against
					// null is true: with num == null, null != 0m evaluates to true.
					if (num != 0m && num != 100m)
					{
						throw new DAOException("SubmissionDAO.VerifySubmissionBySubmissionIdAndTorrotoId failed.  Oracle error code is " + DbExt.AsDecimal(dbResultParameter) + ".");
					}
					// A submission is built only when the procedure returns an offering id or a
					// submission id. Otherwise the caller gets null, which means the submission
					// was not verified for this torrotoId.
					if (!string.IsNullOrEmpty(DbExt.AsString(offeringIdParameter)) || !string.IsNullOrEmpty(DbExt.AsString(submissionIdParameter)))
					{
						// SubmissionId is taken from the output parameter, not from the
						// submissionId argument. It is empty when the procedure returned only an
						// offering id.
						result = new Submission
						{
							SubmissionId = DbExt.AsString(submissionIdParameter),
							Status = DbExt.AsString(statusParameter),
							Type = DbExt.AsString(typeParameter),
							SubmittingPrincipalTorrotoId = torrotoId
						};
						// Adds exactly one Issue to the new submission's Issues, carrying only the
						// two type codes derived from the flags.
						result.Issues.Add(new Issue
						{
							IssueType = GetIssueTypeFromVerifyFlags(DbExt.AsString(flag529Parameter), DbExt.AsString(otherMfsFlagParameter)),
							SecurityType = GetSecurityTypeFromVerifyFlags(DbExt.AsString(commercialPaperFlagParameter), DbExt.AsString(nonCusipFlagParameter))
						});
					}
				}
			}
			return result;
		}

		/// <summary>
		/// The other-MFS flag is checked first, so with both flags "Y" the result is "OTHERMFS".
		/// Only 529 = "Y" gives "529", and neither flag set gives "NEWISSUE".
		/// </summary>
		private static string GetIssueTypeFromVerifyFlags(IEquatable<string> prm529_flag, IEquatable<string> othermfs_flag)
		{
			if (othermfs_flag.Equals("Y"))
			{
				return "OTHERMFS";
			}
			if (prm529_flag.Equals("Y"))
			{
				return "529";
			}
			return "NEWISSUE";
		}

		/// <summary>
		/// The commercial paper flag wins. Both "Y" gives "CUSIP6", only noncusip = "Y" gives
		/// "NONCUSIP", and neither gives "CUSIP9".
		/// </summary>
		private static string GetSecurityTypeFromVerifyFlags(IEquatable<string> commercial_paper_flag, IEquatable<string> noncusip_flag)
		{
			if (commercial_paper_flag.Equals("Y"))
			{
				return "CUSIP6";
			}
			if (noncusip_flag.Equals("Y"))
			{
				return "NONCUSIP";
			}
			return "CUSIP9";
		}
	}
}
