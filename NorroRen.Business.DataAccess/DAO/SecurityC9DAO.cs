/*
 * Maps security rows between the stored procedures of one database package and SecurityC9 objects,
 * reading through Database.Instance.ReadConnection and writing through WriteConnection. Every read
 * path fills the shared columns through ReadBaseSecurityC9FromReader. Only GetSecurityC9 also
 * reads the fiscal-year and rating columns. The four list lookups split their input into batches,
 * join each batch with "|" into one string parameter, run the same command once per batch, and
 * then sort the combined rows by SecurityId. InsertSecurityC9 returns the procedure's status code
 * and throws DAOException for any code other than 0 or -1.
 */
using System.Data;
using Emma.Config;
using System.Collections.Generic;
using NorroRen.BusinessModel.Model.SearchTablePopulation;
using System.Linq;

namespace NorroRen.Business.DataAccess.DAO
{
    /// <summary>
    /// Holds no state of its own; each method opens and disposes its own connection and command, so
    /// calls do not depend on each other.
    /// </summary>
    public class SecurityC9DAO : ISecurityC9DAO
    {
        /// <summary>
        /// Returns null when the cursor yields no row, and reads only the first row if there are
        /// several; the caller must handle the null case.
        /// </summary>
        public SecurityC9 GetSecurityC9(string securityId)
        {
            SecurityC9 securityC9 = null;

            // The using blocks dispose the reader, then the command, then the connection, in that
            // order, even when reading throws.
            using (var dataConnection = Database.Instance.ReadConnection)
            {
                dataConnection.Open();
                using (var dataCommand = dataConnection.CreateCommand())
                {
                    dataCommand.CommandText = "pkg_SECURITY_C9.sp_GetDataPK";
                    dataCommand.CommandType = CommandType.StoredProcedure;
                    // Parameters are bound by the names given below rather than by the order in
                    // which they are added.
                    dataCommand.BindByName(true);
                    dataCommand.AddParameter("p_SECURITY_ID", ODT.NVARCHAR, securityId);
                    // Rows are read from this ref cursor output; p_db_result is registered so the
                    // procedure's signature is satisfied.
                    dataCommand.AddOutputParameter("p_cur", ODT.RefCursor);
                    dataCommand.AddOutputParameter("p_db_result", ODT.INT);

                    using (var reader = dataCommand.ExecuteReader())
                    {
                        // An if rather than a while, so at most one SecurityC9 is built from the
                        // cursor.
                        if (reader.Read())
                        {
                            securityC9 = new SecurityC9();
                            // The shared columns are filled first; the five assignments below add
                            // the fields that only this single-record path reads.
                            ReadBaseSecurityC9FromReader(reader, securityC9);
                            // GetAllSecurityC9 and the list lookups never read
                            // FinlrptDaysAfterFiscalYear or the rating columns, so on their
                            // results these properties keep their default values.
                            securityC9.FinlrptDaysAfterFiscalYear = (int?)ValueParser.ParseInteger(reader["FINLRPT_DAYS_AFTER_FISCAL_YE"].ToString());
                            securityC9.SnpLTRating = reader["SNP_LT_RATING"].ToString();
                            securityC9.SnpLTRatingCode = (int?)ValueParser.ParseInteger(reader["SNP_LT_RATING_CODE"].ToString());
                            securityC9.FitchLTRating = reader["FITCH_LT_RATING"].ToString();
                            securityC9.FitchLTRatingCode = (int?)ValueParser.ParseInteger(reader["FITCH_LT_RATING_CODE"].ToString());
                        }
                    }
                }
            }
            return securityC9;
        }

        /// <summary>
        /// Expects a reader already advanced by Read() onto a row that carries every column named
        /// below; it fills the fields shared by all read paths and is public static so other
        /// readers of the same row shape can reuse it.
        /// </summary>
        public static void ReadBaseSecurityC9FromReader(IDataReader reader, SecurityC9 securityC9)
        {
            securityC9.SecurityId = reader["security_id"].ToString();
            securityC9.IssueId = reader["ISSUE_ID"].ToString();
            // Date columns are handed to ValueParser as the raw column object, while numeric
            // columns are first turned into strings with ToString.
            securityC9.MaturityDate = ValueParser.ParseDate(reader["MATURITY_DATE"]);
            // MATURITY_MMYY is parsed as a full date, like the other date columns.
            securityC9.MATURITY_MMYY = ValueParser.ParseDate(reader["MATURITY_MMYY"]);
            securityC9.InterestRate = ValueParser.ParseDouble(reader["INTEREST_RATE"].ToString());
            securityC9.PrincipalAmount = ValueParser.ParseDouble(reader["PRINCIPAL_AMOUNT"].ToString());
            // The ParseInteger result is cast to int? so it fits the nullable property; the same
            // cast pattern is used for every integer column.
            securityC9.PrincipalAmountSrc = (int?)ValueParser.ParseInteger(reader["PRINCIPAL_AMOUNT_SRC"].ToString());
            securityC9.InitialOfferingPrice = ValueParser.ParseDouble(reader["INITIAL_OFFERING_PRICE"].ToString());
            securityC9.InitialOfferingPriceSrc = (int?)ValueParser.ParseInteger(reader["INITIAL_OFFERING_PRICE_SRC"].ToString());
            securityC9.IssueDesc = reader["ISSUE_DESC"].ToString();
            securityC9.LegalIssueDesc = reader["ISSUE_DESC_LEGAL"].ToString();
            securityC9.LegalIssuerName = reader["ISSUER_NAME_LEGAL"].ToString();
            securityC9.IssuerName = reader["ISSUER_NAME"].ToString();
            securityC9.State = reader["STATE"].ToString();
            securityC9.Cusip6 = reader["CUSIP6"].ToString();
            securityC9.ProceedsPurpose = reader["PROCEEDS_PURPOSE"].ToString();
            securityC9.SecuredBy = reader["SECURED_BY"].ToString();
            securityC9.InterestType = reader["INTEREST_TYPE"].ToString();
            securityC9.Insured = reader["INSURED"].ToString();
            securityC9.ClosingDate = ValueParser.ParseDate(reader["CLOSING_DATE"]);
            securityC9.ClosingDateSrc = (int?)ValueParser.ParseInteger(reader["CLOSING_DATE_SRC"].ToString());
            securityC9.DatedDate = ValueParser.ParseDate(reader["DATED_DATE"]);
            securityC9.IssueHash = reader["ISSUE_HASH"].ToString();
        }

        /// <summary>
        /// Sends the fields through bound-by-name parameters and returns the p_db_result status;
        /// PrincipalAmountSrc, InitialOfferingPriceSrc and ClosingDateSrc are read elsewhere but
        /// not sent here.
        /// </summary>
        public int InsertSecurityC9(SecurityC9 securityC9)
        {
            int result;
            // Uses the write connection, unlike every other method, which uses the read
            // connection.
            using (var dataConnection = Database.Instance.WriteConnection)
            {
                dataConnection.Open();
                using (var dataCommand = dataConnection.CreateCommand())
                {
                    dataCommand.CommandText = "pkg_SECURITY_C9.sp_InsertData";
                    dataCommand.CommandType = CommandType.StoredProcedure;
                    dataCommand.BindByName(true);
                    dataCommand.AddParameter("p_SECURITY_ID", ODT.NVARCHAR, securityC9.SecurityId);
                    dataCommand.AddParameter("p_ISSUE_ID", ODT.NVARCHAR, securityC9.IssueId);
                    dataCommand.AddParameter("p_MATURITY_DATE", ODT.DATETIME, securityC9.MaturityDate);
                    // Double properties are bound as Decimal parameters, so the provider converts
                    // each value on binding.
                    dataCommand.AddParameter("p_INTEREST_RATE", ODT.Decimal, securityC9.InterestRate);
                    dataCommand.AddParameter("p_PRINCIPAL_AMOUNT", ODT.Decimal, securityC9.PrincipalAmount);
                    dataCommand.AddParameter("p_INITIAL_OFFERING_PRICE", ODT.Decimal, securityC9.InitialOfferingPrice);
                    dataCommand.AddParameter("p_ISSUE_DESC", ODT.NVARCHAR, securityC9.IssueDesc);
                    dataCommand.AddParameter("p_STATE", ODT.NVARCHAR, securityC9.State);
                    dataCommand.AddParameter("p_CUSIP6", ODT.NVARCHAR, securityC9.Cusip6);
                    dataCommand.AddParameter("p_PROCEEDS_PURPOSE", ODT.NVARCHAR, securityC9.ProceedsPurpose);
                    dataCommand.AddParameter("p_SECURED_BY", ODT.NVARCHAR, securityC9.SecuredBy);
                    dataCommand.AddParameter("p_INTEREST_TYPE", ODT.NVARCHAR, securityC9.InterestType);
                    dataCommand.AddParameter("p_INSURED", ODT.NVARCHAR, securityC9.Insured);
                    dataCommand.AddParameter("p_CLOSING_DATE", ODT.DATETIME, securityC9.ClosingDate);
                    dataCommand.AddParameter("p_DATED_DATE", ODT.DATETIME, securityC9.DatedDate);
                    // The fiscal-year and rating fields are sent here even though only
                    // GetSecurityC9 reads them back.
                    dataCommand.AddParameter("p_FINLRPT_DAYS_AFTER_FISCAL_YE", ODT.INT, securityC9.FinlrptDaysAfterFiscalYear);
                    dataCommand.AddParameter("P_SNP_LT_RATING_CODE", ODT.INT, securityC9.SnpLTRatingCode);
                    dataCommand.AddParameter("p_SNP_LT_RATING", ODT.NVARCHAR, securityC9.SnpLTRating);
                    dataCommand.AddParameter("P_FITCH_LT_RATING_CODE", ODT.INT, securityC9.FitchLTRatingCode);
                    dataCommand.AddParameter("p_FITCH_LT_RATING", ODT.NVARCHAR, securityC9.FitchLTRating);
                    dataCommand.AddParameter("p_MATURITY_MMYY", ODT.DATETIME, securityC9.MATURITY_MMYY);
                    dataCommand.AddParameter("p_ISSUER_NAME", ODT.NVARCHAR, securityC9.IssuerName);
                    dataCommand.AddParameter("p_ISSUER_NAME_LEGAL", ODT.NVARCHAR, securityC9.LegalIssuerName);
                    dataCommand.AddParameter("p_ISSUE_DESC_LEGAL", ODT.NVARCHAR, securityC9.LegalIssueDesc);
                    dataCommand.AddParameter("p_ISSUE_HASH", ODT.NVARCHAR, securityC9.IssueHash);

                    // The handle is kept because, unlike the read methods, this one reads the
                    // output value after execution.
                    var parResult = dataCommand.AddOutputParameter("p_db_result", ODT.INT);

                    // ExecuteNonQuery is enough because the procedure returns only the status
                    // through p_db_result, not a cursor.
                    dataCommand.ExecuteNonQuery();
                    // The status comes back as a decimal and is cast to int, so an integral code
                    // such as 0 stays 0.
                    result = (int)parResult.AsDecimal().Value;
                    // 0 and -1 are both accepted and returned to the caller to tell apart; any
                    // other code, say 5, raises a DAOException whose message includes that code.
                    if (result != 0 && result != -1)
                    {
                        throw new DAOException("InsertSecurityC9 failed.  Oracle error code is " + result + ".");
                    }

                }
            }
            return result;
        }

        /// <summary>
        /// Returns every row the procedure yields, with only the shared columns filled; an empty
        /// table gives an empty list, never null.
        /// </summary>
        public List<SecurityC9> GetAllSecurityC9()
        {
            var securityC9List = new List<SecurityC9>();
            using (var dataConnection = Database.Instance.ReadConnection)
            {
                dataConnection.Open();

                using (var dataCommand = dataConnection.CreateCommand())
                {
                    dataCommand.CommandText = "pkg_security_C9.sp_GetDataAll";
                    dataCommand.CommandType = CommandType.StoredProcedure;
                    dataCommand.BindByName(true);
                    dataCommand.AddOutputParameter("p_cur", ODT.RefCursor);
                    dataCommand.AddOutputParameter("p_db_result", ODT.INT);

                    using (var reader = dataCommand.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            var securityC9 = new SecurityC9();
                            ReadBaseSecurityC9FromReader(reader, securityC9);
                            securityC9List.Add(securityC9);
                        }
                    }
                }
            }

            return securityC9List;
        }

        /// <summary>
        /// Looks up securities in batches of splitCusipBatch values; a null or empty cusipList
        /// returns an empty list, and splitCusipBatch must be positive or the loop index never
        /// moves past the list.
        /// </summary>
        public List<SecurityC9> GetSecurityC9ForCusipList(List<string> cusipList, int splitCusipBatch = 300)
        {
            var securityC9List = new List<SecurityC9>();

            using (var dataConnection = Database.Instance.ReadConnection)
            {
                dataConnection.Open();

                using (var dataCommand = dataConnection.CreateCommand())
                {
                    dataCommand.CommandText = "pkg_security_C9.sp_get_securities_for_cusips";
                    dataCommand.CommandType = CommandType.StoredProcedure;
                    dataCommand.BindByName(true);
                    // The parameter is created once with a null value and reassigned in each
                    // batch, so one command object serves every batch.
                    dataCommand.AddParameter("p_cusip_list", ODT.NVARCHAR, null);
                    dataCommand.AddOutputParameter("p_data", ODT.RefCursor);
                    dataCommand.AddOutputParameter("p_db_result", ODT.INT);

                    if (cusipList != null)
                    {
                        // Example: 650 CUSIPs with the default batch of 300 give index 0, 300 and
                        // 600, so three calls carry 300, 300 and 50 values.
                        for (var index = 0; index < cusipList.Count; index += splitCusipBatch)
                        {
                            // Skip/Take over the list yields at most splitCusipBatch items; the
                            // last batch holds whatever is left.
                            var subCusipList = cusipList.Skip(index).Take(splitCusipBatch);

                            // Batch values are joined with "|", so ["A","B","C"] is sent as the
                            // single string "A|B|C".
                            var cusipString = string.Join("|", subCusipList);
                            ((IDbDataParameter)dataCommand.Parameters["p_cusip_list"]).Value = cusipString;

                            // A fresh reader is opened per batch, and the previous one is disposed
                            // before the next ExecuteReader runs on the same command.
                            using (var reader = dataCommand.ExecuteReader())
                            {
                                while (reader.Read())
                                {
                                    var securityC9 = new SecurityC9();
                                    ReadBaseSecurityC9FromReader(reader, securityC9);
                                    // Rows from all batches are appended to one list, and nothing
                                    // here removes a security that appears in more than one batch.
                                    securityC9List.Add(securityC9);
                                }
                            }
                        }
                    }
                }
            }

            // Batches come back in batch order, so the combined list is sorted by SecurityId with
            // the default string comparer; OrderBy is stable, so equal ids keep their arrival
            // order.
            return securityC9List.OrderBy(c => c.SecurityId).ToList();
        }

        /// <summary>
        /// Same batching as GetSecurityC9ForCusipList, but for issue IDs, with a default batch of
        /// 100; null or empty input returns an empty list.
        /// </summary>
        public List<SecurityC9> GetSecurityC9ForIssueIds(List<string> issueIds, int splitCusipBatch = 100)
        {
            var securityC9List = new List<SecurityC9>();

            using (var dataConnection = Database.Instance.ReadConnection)
            {
                dataConnection.Open();

                using (var dataCommand = dataConnection.CreateCommand())
                {
                    dataCommand.CommandText = "pkg_security_C9.SP_SECURITIES_FOR_ISSUE_IDS";
                    dataCommand.CommandType = CommandType.StoredProcedure;
                    dataCommand.BindByName(true);
                    // The parameter name here is upper-case and must match the name assigned
                    // inside the loop, since binding is by name.
                    dataCommand.AddParameter("P_ISSUE_ID_LIST", ODT.NVARCHAR, null);
                    dataCommand.AddOutputParameter("p_data", ODT.RefCursor);
                    dataCommand.AddOutputParameter("p_db_result", ODT.INT);

                    if (issueIds != null)
                    {
                        for (var index = 0; index < issueIds.Count; index += splitCusipBatch)
                        {
                            // subCusipList holds issue IDs here; the variable names are shared
                            // with the CUSIP lookup.
                            var subCusipList = issueIds.Skip(index).Take(splitCusipBatch);

                            var cusipString = string.Join("|", subCusipList);
                            ((IDbDataParameter)dataCommand.Parameters["P_ISSUE_ID_LIST"]).Value = cusipString;

                            using (var reader = dataCommand.ExecuteReader())
                            {
                                while (reader.Read())
                                {
                                    var securityC9 = new SecurityC9();
                                    ReadBaseSecurityC9FromReader(reader, securityC9);
                                    securityC9List.Add(securityC9);
                                }
                            }
                        }
                    }
                }
            }

            // Results from all batches are sorted by SecurityId, not by issue ID or input order.
            return securityC9List.OrderBy(c => c.SecurityId).ToList();
        }

        /// <summary>
        /// Same batching pattern applied to six-character CUSIP prefixes, with a default batch of
        /// 300; null or empty input returns an empty list.
        /// </summary>
        public List<SecurityC9> GetSecurityC9ForCusip6s(List<string> cusip6s, int splitCusipBatch = 300)
        {
            var securityC9List = new List<SecurityC9>();

            using (var dataConnection = Database.Instance.ReadConnection)
            {
                dataConnection.Open();

                using (var dataCommand = dataConnection.CreateCommand())
                {
                    dataCommand.CommandText = "pkg_security_C9.SP_SECURITIES_FOR_CUSIP6S";
                    dataCommand.CommandType = CommandType.StoredProcedure;
                    dataCommand.BindByName(true);
                    // The parameter name "P_CUSIP_LIST" is upper-case here, unlike in
                    // GetSecurityC9ForCusipList, and must match the name used inside the loop.
                    dataCommand.AddParameter("P_CUSIP_LIST", ODT.NVARCHAR, null);
                    dataCommand.AddOutputParameter("p_data", ODT.RefCursor);
                    dataCommand.AddOutputParameter("p_db_result", ODT.INT);

                    if (cusip6s != null)
                    {
                        for (var index = 0; index < cusip6s.Count; index += splitCusipBatch)
                        {
                            var subCusipList = cusip6s.Skip(index).Take(splitCusipBatch);

                            var cusipString = string.Join("|", subCusipList);
                            ((IDbDataParameter)dataCommand.Parameters["P_CUSIP_LIST"]).Value = cusipString;

                            // One ExecuteReader per batch, so a list of 301 prefixes with the
                            // default batch size runs the procedure twice.
                            using (var reader = dataCommand.ExecuteReader())
                            {
                                while (reader.Read())
                                {
                                    var securityC9 = new SecurityC9();
                                    ReadBaseSecurityC9FromReader(reader, securityC9);
                                    securityC9List.Add(securityC9);
                                }
                            }
                        }
                    }
                }
            }

            return securityC9List.OrderBy(c => c.SecurityId).ToList();
        }

        /// <summary>
        /// Same batching pattern keyed by issue hash, with a default batch of 100; null or empty
        /// input returns an empty list and splitCusipBatch must be positive.
        /// </summary>
        public List<SecurityC9> GetSecurityC9ForIssueHash(List<string> issueHashList, int splitCusipBatch = 100)
        {
            var securityC9List = new List<SecurityC9>();

            using (var dataConnection = Database.Instance.ReadConnection)
            {
                dataConnection.Open();

                using (var dataCommand = dataConnection.CreateCommand())
                {
                    dataCommand.CommandText = "pkg_security_C9.sp_securities_for_issue_hash";
                    dataCommand.CommandType = CommandType.StoredProcedure;
                    dataCommand.BindByName(true);
                    dataCommand.AddParameter("p_issue_hash_list", ODT.NVARCHAR, null);
                    dataCommand.AddOutputParameter("p_data", ODT.RefCursor);
                    dataCommand.AddOutputParameter("p_db_result", ODT.INT);

                    if (issueHashList != null)
                    {
                        for (var index = 0; index < issueHashList.Count; index += splitCusipBatch)
                        {
                            var subCusipList = issueHashList.Skip(index).Take(splitCusipBatch);
                            // The hashes are joined with "|" into one string, as in the other
                            // lookups.
                            var cusipString = string.Join("|", subCusipList);
                            ((IDbDataParameter)dataCommand.Parameters["p_issue_hash_list"]).Value = cusipString;

                            // Each batch's rows are read fully and the reader is disposed before
                            // the loop reassigns the parameter for the next batch.
                            using (var reader = dataCommand.ExecuteReader())
                            {
                                while (reader.Read())
                                {
                                    var securityC9 = new SecurityC9();
                                    ReadBaseSecurityC9FromReader(reader, securityC9);
                                    securityC9List.Add(securityC9);
                                }
                            }
                        }
                    }
                }
            }

            // The combined rows are sorted by SecurityId, so the output order does not follow the
            // order of issueHashList.
            return securityC9List.OrderBy(c => c.SecurityId).ToList();
        }
    }
}
