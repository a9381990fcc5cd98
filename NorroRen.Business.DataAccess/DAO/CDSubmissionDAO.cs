/*
 * Loads the issuers and the securities tied to one CD submission transaction, each through its own
 * pkg_cd_submission stored procedure that takes p_transaction_id and returns a cursor. Each method
 * opens a fresh read connection, binds the id and a p_db_result output that is never read back,
 * and builds a list from the rows. It returns that list from inside the using blocks, so the
 * reader, command and connection are disposed when it returns. No rows gives an empty list.
 */
using System.Collections.Generic;
using System.Data;
using Emma.Config;
using NorroRen.BusinessModel.Model;

namespace NorroRen.Business.DataAccess.DAO
{
    public class CDSubmissionDAO : ICDSubmissionDAO
    {
        /// <summary>
        /// Every column is read with ToString, so a database null becomes an empty string
        /// (DBNull.ToString returns String.Empty) rather than null.
        /// </summary>
        public List<Issuer> GetIssuers(string transactionId)
        {
            using (var connection = Database.Instance.ReadConnection)
            {
                connection.Open();
                using (var command = connection.CreateCommand())
                {
                    command.CommandText = "pkg_cd_submission.sp_get_cd_submission_issuers";
                    command.CommandType = CommandType.StoredProcedure;
                    command.BindByName(true);
                    command.AddParameter("p_transaction_id", ODT.String, transactionId);
                    command.AddOutputParameter("p_data", ODT.Cursor);
                    command.AddOutputParameter("p_db_result", ODT.Float);
                    using (var reader = command.ExecuteReader())
                    {
                        var issuers = new List<Issuer>();
                        while (reader.Read())
                        {
                            issuers.Add(new Issuer
                            {
                                Cusip6 = reader["cusip6"].ToString(),
                                LatestLegalIssuerName = reader["legal_issuer_name"].ToString(),
                                IssuerName = reader["issuer_name"].ToString(),
                                State = reader["state"].ToString()
                            });
                        }

                        return issuers;
                    }
                }
            }
        }

        /// <summary>
        /// Text columns use ToString and turn nulls into empty strings. Date and amount columns use
        /// "as" casts, so a database null becomes a null property; a value whose provider type is
        /// not exactly DateTime or decimal also becomes null instead of throwing.
        /// </summary>
        public List<SecurityAndIssue> GetSecuritiesAndIssues(string transactionId)
        {
            using (var connection = Database.Instance.ReadConnection)
            {
                connection.Open();
                using (var command = connection.CreateCommand())
                {
                    command.CommandText = "pkg_cd_submission.sp_get_cd_submission_cusips";
                    command.CommandType = CommandType.StoredProcedure;
                    command.BindByName(true);
                    command.AddParameter("p_transaction_id", ODT.String, transactionId);
                    command.AddOutputParameter("p_data", ODT.Cursor);
                    command.AddOutputParameter("p_db_result", ODT.Float);
                    using (var reader = command.ExecuteReader())
                    {
                        var securitiesAndIssues = new List<SecurityAndIssue>();
                        while (reader.Read())
                        {
                            securitiesAndIssues.Add(new SecurityAndIssue
                            {
                                Cusip9 = reader["cusip"].ToString(),
                                MaturityDate = reader["maturity_date"] as System.DateTime?,
                                InterestRate = reader["interest_rate"] as decimal?,
                                MaturityPrincipalAmount = reader["maturity_principal_amt"] as decimal?,
                                IssueId = reader["issue_id"].ToString(),
                                IssueHash = reader["issue_hash"].ToString(),
                                LegalIssueDescription = reader["legal_issue_desc"].ToString(),
                                IssueDescription = reader["issue_desc"].ToString(),
                                IssueDatedDate = reader["issue_dated_date"] as System.DateTime?,
                                FirstMaturityDate = reader["first_maturity_date"] as System.DateTime?,
                                LastMaturityDate = reader["last_maturity_date"] as System.DateTime?
                            });
                        }

                        return securitiesAndIssues;
                    }
                }
            }
        }
    }
}
