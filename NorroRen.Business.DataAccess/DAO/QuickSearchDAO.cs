/*
 * Runs the quick-search and search-ahead lookups against the database and maps the returned rows
 * into search model objects. Each method opens its own read connection, calls one stored procedure
 * or, for the sample limit, one text query, and disposes everything before returning. No state is
 * kept between calls, so the methods can be called in any order.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Emma.Config;
using NorroRen.BusinessModel.Model.Search;

namespace NorroRen.Business.DataAccess.DAO
{
	public class QuickSearchDao : IQuickSearchDao
	{
		/// <summary>
		/// Calls the issuer-name procedure with the keyword list, a row cap and a sample limit. It
		/// returns both the matching issuers and the expanded term list the procedure writes to
		/// p_all_terms. Issuers keep the order in which the cursor returns them.
		/// </summary>
		public IssuerSearchResult GetIssuers(string searchTearms, int maxRows, int sampleLimit)
		{
			//default values
			List<IssuerSearchItem> lstIssuers = new List<IssuerSearchItem>();
			string expandedSearchTerms = null;

			//actual run
			using (IDbConnection con = Database.Instance.ReadConnection)
			{
				con.Open();

				using (IDbCommand command = con.CreateCommand())
				{
					command.CommandText = "searchuser.pkg_qsearch.by_isr_name";
					command.CommandType = CommandType.StoredProcedure;
					DbExt.BindByName(command, true);

					DbExt.AddParameter(command, "p_keyword_list", ODT.VarChar, searchTearms);
					DbExt.AddParameter(command, "p_row_max", ODT.Number, maxRows);
					DbExt.AddParameter(command, "p_sample_limit", ODT.Number, sampleLimit);
					DbExt.AddOutputParameter(command, "p_isr_match", ODT.Cursor);
					// Output value of up to 4000 characters, read back through expTerms after
					// execution.
					var expTerms = DbExt.AddOutputParameter(command, "p_all_terms", ODT.VarChar, 4000);

					using (IDataReader reader = command.ExecuteReader())
					{
						lstIssuers = new List<IssuerSearchItem>();
						// Read once the command has run, before any rows are walked.
						expandedSearchTerms = expTerms.AsString();

						while (reader.Read())
						{
							// A score that is null or not a decimal becomes 0, so Score is never
							// null in this result.
							lstIssuers.Add(new IssuerSearchItem
							{
								IssuerName = reader["issuer_name"] as string,
								IHomeIssuerId = reader["ihome_issuer_id"] as string,
								IHomeIssuerType = reader["issuer_type"] as string,
								Score = reader["jw_meth_score"] as decimal? ?? 0
							});
						}
					}
				}
			}

			//results
			IssuerSearchResult result = new IssuerSearchResult
			{
				Issuers = lstIssuers,
				ExpandedSearchTerms = expandedSearchTerms
			};
			return result;
		}

		/// <summary>
		/// Asks the description-existence procedure whether anything matches the keywords. Only an
		/// output of exactly "Y" gives true, so "N", null or any other value gives false.
		/// </summary>
		public bool GetIssuesExist(string searchTearms)
		{
			bool result = false;

			//actual run
			using (IDbConnection con = Database.Instance.ReadConnection)
			{
				con.Open();

				using (IDbCommand command = con.CreateCommand())
				{
					command.CommandText = "searchuser.pkg_qsearch.by_desc_exist";
					command.CommandType = CommandType.StoredProcedure;
					DbExt.BindByName(command, true);

					DbExt.AddParameter(command, "p_keyword_list", ODT.VarChar, searchTearms);
					// One-character output flag that carries the answer.
					var yesOrNo = DbExt.AddOutputParameter(command, "p_y_n", ODT.VarChar, 1);

					// ExecuteNonQuery is enough because the answer arrives through the output
					// parameter, not a result set.
					command.ExecuteNonQuery();

					result = yesOrNo.AsString() == "Y";
				}
			}
			return result;
		}

		/// <summary>
		/// Looks up states through the emma schema procedure, passing maxRows as the row cap. A
		/// null or non-decimal score becomes 0.
		/// </summary>
		public List<StateSearchItem> GetStates(string searchTearms, int maxRows)
		{
			List<StateSearchItem> lstStates = new List<StateSearchItem>();

			//actual run
			using (IDbConnection con = Database.Instance.ReadConnection)
			{
				con.Open();

				using (IDbCommand command = con.CreateCommand())
				{
					command.CommandText = "emma.pkg_srchahead.by_state";
					command.CommandType = CommandType.StoredProcedure;
					DbExt.BindByName(command, true);

					DbExt.AddParameter(command, "p_keyword_list", ODT.VarChar, searchTearms);
					DbExt.AddParameter(command, "p_row_max", ODT.Number, maxRows);
					DbExt.AddOutputParameter(command, "p_state_match", ODT.Cursor);

					using (IDataReader reader = command.ExecuteReader())
					{
						lstStates = new List<StateSearchItem>();

						while (reader.Read())
						{
							lstStates.Add(new StateSearchItem
							{
									StateName = reader["common_name"] as string,
									StateCode = reader["state"] as string,
									Score = reader["oratext_score"] as decimal? ?? 0
							});
						}
					}
				}
			}

			//result
			return lstStates;
		}

		/// <summary>
		/// Returns the cusip6 values from the rows the by_cusip6 procedure yields for the given
		/// prefix, passing maxRows as the row cap.
		/// </summary>
		public List<Cusip6SearchItem> GetCusip6s(string searchTearm, int maxRows)
		{
			List<Cusip6SearchItem> lstCusip6 = new List<Cusip6SearchItem>();

			//actual run
			using (IDbConnection con = Database.Instance.ReadConnection)
			{
				con.Open();

				using (IDbCommand command = con.CreateCommand())
				{
					command.CommandText = "searchuser.pkg_srchahead.by_cusip6";
					command.CommandType = CommandType.StoredProcedure;
					DbExt.BindByName(command, true);

					DbExt.AddParameter(command, "p_cusip_prefix", ODT.VarChar, searchTearm);
					DbExt.AddParameter(command, "p_row_max", ODT.Number, maxRows);
					// This cursor name differs from the one GetCusip9s reads (p_cusip_issues), and
					// each must match its own procedure.
					DbExt.AddOutputParameter(command, "p_cusip_issuers", ODT.Cursor);

					using (IDataReader reader = command.ExecuteReader())
					{
						lstCusip6 = new List<Cusip6SearchItem>();

						while (reader.Read())
						{
							lstCusip6.Add(new Cusip6SearchItem
							{
									Cusip6 = reader["cusip6"] as string
							});
						}
					}
				}
			}

			//result
			return lstCusip6;
		}

		/// <summary>
		/// Same flow as GetCusip6s, but it calls by_cusip9, binds p_cusip_issues and reads the
		/// cusip9 column.
		/// </summary>
		public List<Cusip9SearchItem> GetCusip9s(string searchTearm, int maxRows)
		{
			List<Cusip9SearchItem> lstCusip9 = new List<Cusip9SearchItem>();

			//actual run
			using (IDbConnection con = Database.Instance.ReadConnection)
			{
				con.Open();

				using (IDbCommand command = con.CreateCommand())
				{
					command.CommandText = "searchuser.pkg_srchahead.by_cusip9";
					command.CommandType = CommandType.StoredProcedure;
					DbExt.BindByName(command, true);

					DbExt.AddParameter(command, "p_cusip_prefix", ODT.VarChar, searchTearm);
					DbExt.AddParameter(command, "p_row_max", ODT.Number, maxRows);
					DbExt.AddOutputParameter(command, "p_cusip_issues", ODT.Cursor);

					using (IDataReader reader = command.ExecuteReader())
					{
						lstCusip9 = new List<Cusip9SearchItem>();

						while (reader.Read())
						{
							lstCusip9.Add(new Cusip9SearchItem
							{
									Cusip9 = reader["cusip9"] as string
							});
						}
					}
				}
			}

			//result
			return lstCusip9;
		}

		/// <summary>
		/// Calls the same procedure as GetIssuers but adds a state filter and does not request
		/// p_all_terms. It returns ranked rows instead of an issuer result.
		/// </summary>
		public List<QuickSearchResultItem> SearchIssuers(QuickSearchParameters parameters, int maxRows, int sampleLimit)
		{
			List<QuickSearchResultItem> lst = new List<QuickSearchResultItem>();

			//actual run
			using (IDbConnection con = Database.Instance.ReadConnection)
			{
				con.Open();

				using (IDbCommand command = con.CreateCommand())
				{
					command.CommandText = "searchuser.pkg_qsearch.by_isr_name";
					command.CommandType = CommandType.StoredProcedure;
					DbExt.BindByName(command, true);

					DbExt.AddParameter(command, "p_keyword_list", ODT.VarChar, parameters.DbSearchTerms);
					// State is passed as given; any handling of a null state happens inside the
					// procedure.
					DbExt.AddParameter(command, "p_state_abbrev", ODT.VarChar, parameters.State);
					DbExt.AddParameter(command, "p_row_max", ODT.Number, maxRows);
					DbExt.AddParameter(command, "p_sample_limit", ODT.Number, sampleLimit);
					DbExt.AddOutputParameter(command, "p_isr_match", ODT.Cursor);

					using (IDataReader reader = command.ExecuteReader())
					{
						lst = new List<QuickSearchResultItem>();
						// Rank starts at 1 and follows cursor order, so the first row read gets 1
						// and the third gets 3.
						int rank = 1;
						while (reader.Read())
						{
							// Unlike in GetIssuers, a missing or non-decimal avg_score leaves
							// Score null rather than 0.
							lst.Add(new QuickSearchResultItem
							{
								IssuerName = reader["issuer_name"] as string,
								IssuerId = reader["ihome_issuer_id"] as string,
								State = reader["issuer_state_abbrev"] as string,
								Score = reader["avg_score"] as decimal?,
								IHomeIssuerType = reader["issuer_type"] as string,
								Rank = rank++
							});
						}
					}
				}
			}

			//result
			return lst;
		}

		/// <summary>
		/// Runs the description/alias issue search with several filters: keywords, state, dated and
		/// maturity date ranges, repayment source, tax status, matured and called exclusions, row
		/// and sample caps, and the description-only switch.
		/// </summary>
		public List<QuickSearchResultItem> SearchIssues(QuickSearchParameters parameters, int maxRows, int sampleLimit, bool descOnly)
		{
			List<QuickSearchResultItem> lst = new List<QuickSearchResultItem>();

			//actual run
			using (IDbConnection con = Database.Instance.ReadConnection)
			{
				con.Open();

				using (IDbCommand command = con.CreateCommand())
				{
					command.CommandText = "searchuser.pkg_qsearch.by_desc_alias";
					command.CommandType = CommandType.StoredProcedure;
					DbExt.BindByName(command, true);

					DbExt.AddParameter(command, "p_keyword_list", ODT.VarChar, parameters.DbSearchTerms);
					DbExt.AddParameter(command, "p_state", ODT.VarChar, parameters.State);
					DbExt.AddParameter(command, "p_dated_date_from", ODT.Date, parameters.DtDatedDateFrom);
					DbExt.AddParameter(command, "p_dated_date_to", ODT.Date, parameters.DtDatedDateTo);
					DbExt.AddParameter(command, "p_maturity_date_from", ODT.Date, parameters.DtMaturityDateFrom);
					DbExt.AddParameter(command, "p_maturity_date_to", ODT.Date, parameters.DtMaturityDateTo);
					DbExt.AddParameter(command, "p_source_of_repayment", ODT.VarChar, parameters.SourceOfRepayment);
					DbExt.AddParameter(command, "p_tax_status", ODT.VarChar, parameters.TaxStatus);
					// Boolean filters are sent as "Y" or "N" strings, and descOnly is sent the
					// same way below.
					DbExt.AddParameter(command, "p_excl_mat", ODT.VarChar, parameters.ExcludeMatured ? "Y" : "N");
					DbExt.AddParameter(command, "p_excl_compl_called", ODT.VarChar, parameters.ExcludeCompletelyCalled ? "Y" : "N");
					DbExt.AddParameter(command, "p_row_max", ODT.Number, maxRows);
					DbExt.AddParameter(command, "p_sample_limit", ODT.Number, sampleLimit);
					DbExt.AddParameter(command, "p_desc_only", ODT.VarChar, descOnly ? "Y" : "N");
					
					DbExt.AddOutputParameter(command, "p_data", ODT.Cursor);

					using (IDataReader reader = command.ExecuteReader())
					{
						lst = new List<QuickSearchResultItem>();
						int rank = 1;
						while (reader.Read())
						{
							// DatedDate is null when the column is null or not a DateTime. Rank
							// counts from 1, as in SearchIssuers.
							lst.Add(new QuickSearchResultItem
							{
								IssuerName = reader["issuer_name"] as string,
								IssuerId = reader["ihome_issuer_id"] as string,
								IssueDesc = reader["issue_desc"] as string,
								IssueId = reader["issue_id"] as string,
								State = reader["state"] as string,
								DatedDate = reader["dated_date"] as DateTime?,
								Score = reader["avg_score"] as decimal?,
								Rank = rank++
							});
						}
					}
				}
			}

			//result
			return lst;
		}

		/// <summary>
		/// Reads the QuickSearchSampleLimit entry from the configuration table as an int.
		/// </summary>
		public int GetSampleLimit()
		{
			int result = 0;

			//actual run
			using (IDbConnection con = Database.Instance.ReadConnection)
			{
				con.Open();

				using (IDbCommand command = con.CreateCommand())
				{
					command.CommandText = "select config_value from emma.configuration where config_key='QuickSearchSampleLimit'";
					command.CommandType = CommandType.Text;
					DbExt.BindByName(command, true);

					using (IDataReader reader = command.ExecuteReader())
					{
						// If several rows match, the last one wins; with no rows the result stays
						// 0.
						while (reader.Read())
						{
							// A non-string column value gives null through "as string", and
							// Convert.ToInt32 of a null string returns 0. A non-numeric string
							// throws FormatException.
							result = Convert.ToInt32(reader["config_value"] as string);
						}
					}
				}
			}

			//result
			return result;
		}
	}
}
