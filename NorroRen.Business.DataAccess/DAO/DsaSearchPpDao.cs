/*
 * Reads issue, security and issuer details by calling stored procedures and mapping the returned
 * rows into DTOs. All four public methods follow the same sequence: take a read connection from
 * Database.Instance, open it, build a stored-procedure command with name binding, add the input
 * parameters and the p_data output parameter, then run a reader and map the rows. No state is kept
 * between calls; every call opens its own connection, and the using blocks dispose the reader, the
 * command and the connection when the method returns or throws. The two description lookups map at
 * most one row, while the two list lookups map every row.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Emma.Config;
using NorroRen.Business.DataAccess.DTO;

namespace NorroRen.Business.DataAccess.DAO
{
    /// <summary>
    /// Reads issue, security and issuer data through stored procedures that return their rows in
    /// the p_data output parameter.
    /// </summary>
    public class DsaSearchPpDao : IDsaSearchPpDao
    {
        /// <summary>
        /// Looks up one issue by its id and returns the first matching row as a DsaIssueInfo.
        /// </summary>
        public DsaIssueInfo GetDsaDesc(string issueId)
        {
            using (IDbConnection conn = Database.Instance.ReadConnection)
            {
                // The connection must be open before ExecuteReader runs, or the command cannot
                // execute.
                conn.Open();
                using (IDbCommand command = conn.CreateCommand())
                {
                    command.CommandText = "emma.pkg_dsa_queries.sp_get_issue_info";
                    command.CommandType = CommandType.StoredProcedure;
                    // Parameters are bound by name, so their order does not have to match the
                    // procedure signature.
                    DbExt.BindByName(command, true);

                    DbExt.AddParameter(command, "p_issue_id", ODT.Varchar, issueId);
                    // p_data is added last, but because binding is by name it could be added in
                    // any position.
                    DbExt.AddOutputParameter(command, "p_data");

                    // The reader is disposed before the command and the connection, in the reverse
                    // order of the nested using blocks.
                    using (var reader = command.ExecuteReader())
                    {                        
                        // Never returns null: when no row comes back, the caller gets an empty
                        // DsaIssueInfo. Only the first row is used.
                        DsaIssueInfo info = new DsaIssueInfo();

                        if (reader.Read())
                        {
                            // The "as" casts turn DBNull into null. A value of an unexpected type
                            // also becomes null rather than throwing.
                            info.IssueDesc = reader["issue_desc"] as string;
                            info.SecondaryIssueDesc = reader["secondary_issue_desc"] as string;

                            // This column is optional in the result; when it is absent,
                            // ShortIssueDesc stays null.
                            if (DBUtil.ReaderContainsFieldName(reader, "short_issue_desc"))
                            {
                                info.ShortIssueDesc = reader["short_issue_desc"] as string;
                            }

                            info.IssueType = reader["issue_type"] as string;
                            info.State = reader["state"] as string;
                        }

                        return info;
                    }
                }
            }
        }

        /// <summary>
        /// Same sequence as GetDsaDesc, but it calls the security procedure keyed by security id.
        /// ShortIssueDesc is never set here, and CompletelyCalledDate is read only when its column
        /// is present.
        /// </summary>
        public DsaIssueInfo GetDsaDescForSecurity(string securityId)
        {
            using (IDbConnection conn = Database.Instance.ReadConnection)
            {
                conn.Open();
                using (IDbCommand command = conn.CreateCommand())
                {
                    command.CommandText = "emma.pkg_dsa_queries.sp_get_security_info";
                    command.CommandType = CommandType.StoredProcedure;
                    DbExt.BindByName(command, true);

                    DbExt.AddParameter(command, "p_security_id", ODT.Varchar, securityId);
                    DbExt.AddOutputParameter(command, "p_data");

                    using (var reader = command.ExecuteReader())
                    {
                        DsaIssueInfo info = new DsaIssueInfo();

                        if (reader.Read())
                        {
                            info.IssueDesc = reader["issue_desc"] as string;
                            info.SecondaryIssueDesc = reader["secondary_issue_desc"] as string;
                            info.IssueType = reader["issue_type"] as string;
                            info.State = reader["state"] as string;

                            // This column is optional; when it is absent, or is DBNull,
                            // CompletelyCalledDate stays null.
                            if (DBUtil.ReaderContainsFieldName(reader, "compl_call_date"))
                            {
                                // If the provider returns this column as anything other than a
                                // DateTime, such as a string, the "as" cast gives null rather than
                                // throwing.
                                info.CompletelyCalledDate = reader["compl_call_date"] as DateTime?;
                            }
                        }

                        return info;
                    }
                }
            }
        }

        /// <summary>
        /// Both the issuer id and the issuer type are sent as text and bound by name to p_id and
        /// p_type.
        /// </summary>
        public List<IssuerIssue> GetIssuerIssues(string ihomeIssuerId, string ihomeIssuerType)
        {
            using (IDbConnection conn = Database.Instance.ReadConnection)
            {
                conn.Open();
                using (IDbCommand command = conn.CreateCommand())
                {
                    command.CommandText = "emma.pkg_dsa_queries.sp_get_ihome_issuer_issues";
                    command.CommandType = CommandType.StoredProcedure;
                    DbExt.BindByName(command, true);

                    DbExt.AddParameter(command, "p_id", ODT.Varchar, ihomeIssuerId);
                    DbExt.AddParameter(command, "p_type", ODT.Varchar, ihomeIssuerType);
                    DbExt.AddOutputParameter(command, "p_data");

                    using (var reader = command.ExecuteReader())
                    {
                        // Returns an empty list, never null, when the issuer has no rows.
                        List<IssuerIssue> issues = new List<IssuerIssue>();

                        // Every row becomes one IssuerIssue, added in the order the reader returns
                        // it; nothing here sorts, filters or removes duplicates.
                        while (reader.Read())
                        {
                            // Each date field becomes null when its column is DBNull or holds a
                            // value that is not a DateTime.
                            issues.Add(new IssuerIssue()
                            {
                                IssueId = reader["issue_id"] as string,
                                DatedDate = reader["dated_date"] as DateTime?,
                                IssueDesc = reader["issue_desc"] as string,
                                MaxMaturityDate = reader["max_maturity_date"] as DateTime?,
                                MinMaturityDate = reader["min_maturity_date"] as DateTime?,
                                IssueType = reader["issue_type"] as string,
                            });
                        }

                        return issues;
                    }
                }
            }
        }

        /// <summary>
        /// An empty cusip6s list is sent as an empty string, because String.Join returns "" for no
        /// elements, while a null list makes String.Join throw ArgumentNullException before any
        /// call is made. A cusip6 that itself contains "|" would be split into separate values by
        /// the delimiter.
        /// </summary>
        public List<C9InfoPp> GetSecurityC9sByCusip6(List<string> cusip6s, bool excludeMatured, bool excludeCompletelyCalled)
        {
            using (IDbConnection conn = Database.Instance.ReadConnection)
            {
                conn.Open();
                using (IDbCommand command = conn.CreateCommand())
                {
                    command.CommandText = "emma.pkg_dsa_queries_c9.sp_get_security_c9s_by_cusip6";
                    command.CommandType = CommandType.StoredProcedure;
                    DbExt.BindByName(command, true);

                    // The cusip6 values are sent as one pipe-delimited string; for example,
                    // ["123456","654321"] becomes "123456|654321".
                    DbExt.AddParameter(command, "p_cusip6s", ODT.Varchar, String.Join("|", cusip6s));
                    // The flags are passed as "Y"/"N" text, not as booleans.
                    DbExt.AddParameter(command, "p_excl_matured", ODT.Varchar, excludeMatured ? "Y" : "N");
                    // With excludeCompletelyCalled true the procedure receives "Y"; with false it
                    // receives "N".
                    DbExt.AddParameter(command, "p_excl_compl_called", ODT.Varchar, excludeCompletelyCalled ? "Y" : "N");

                    DbExt.AddOutputParameter(command, "p_data");

                    using (var reader = command.ExecuteReader())
                    {
                        List<C9InfoPp> c9s = new List<C9InfoPp>();

                        while (reader.Read())
                        {
                            // Rows are mapped through MapC9Info, so a column missing from any
                            // row's result makes the whole call throw and no partial list is
                            // returned.
                            c9s.Add(MapC9Info(reader));
                        }

                        return c9s;
                    }
                }
            }
        }

        /// <summary>
        /// Maps one row. Every column here must exist in the result, or the indexer throws.
        /// </summary>
        private C9InfoPp MapC9Info(IDataReader reader)
        {
            // InterestRate is read with "as decimal?", so a rate the provider returns as another
            // numeric type, such as double, becomes null instead of being converted.
            return new C9InfoPp()
            {
                SecurityId = reader["security_id"] as string,
                IssueId = reader["issue_id"] as string,
                IssuerName = reader["issuer_name"] as string,
                IssueDescription = reader["issue_desc"] as string,
                DatedDate = reader["dated_date"] as DateTime?,
                InterestRate = reader["interest_rate"] as decimal?,
                MaturityDate = reader["maturity_date"] as DateTime?,
                CompletelyCalledDate = reader["compl_call_date"] as DateTime?,
                IssueType = reader["issue_type"] as string,
            };
        }
    }
}
