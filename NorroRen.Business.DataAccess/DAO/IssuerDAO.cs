/*
 * Looks up issuer data for a six-character CUSIP prefix by calling stored procedures over a read
 * connection from the shared Database instance. Each method opens and disposes its own connection
 * and binds the CUSIP6 input. It also binds a ref-cursor output and a numeric result output, then
 * maps named columns from the cursor rows onto model objects. The numeric result is bound but
 * never read in this class. Two lookups return a single Issuer, or null when the cursor is empty.
 * The third always returns an issuer together with the securities listed under that prefix.
 */
using System;
using System.Data;
using NorroRen.BusinessModel.Model;
using Emma.Config;


namespace NorroRen.Business.DataAccess.DAO
{
    public class IssuerDAO: IIssuerDAO
    {
        /// <summary>
        /// Only the first cursor row is used. Null columns become empty strings through ToString.
        /// An empty cursor falls through to the final return of null.
        /// </summary>
        public Issuer GetIssuerFromSecurityMaster(string cusip6)
        {
            Issuer issuer;
            using (IDbConnection connection = Database.Instance.ReadConnection)
            {
                connection.Open();

                using (IDbCommand sql = connection.CreateCommand())
                {
                    sql.CommandText = "pkg_issuer.sp_get_sm_issuer_detail";
                    sql.CommandType = CommandType.StoredProcedure;
                    sql.BindByName();
                    sql.AddParameter("p_cusip6", ODT.VARCHAR2, cusip6);
                    sql.AddOutputParameter("p_sm_issuer_detail", ODT.REF_CURSOR);
                    sql.AddOutputParameter("p_db_result", ODT.NUMBER);
                    using (IDataReader reader = sql.ExecuteReader())
                    {
                        if (reader.Read())
                        {
                            issuer = new Issuer
                            {
                                IssuerName = reader["issuer_name"].ToString(),
                                State = reader["state"].ToString(),
                                Cusip6 = reader["cusip6"].ToString()
                            };
                            return issuer;
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Reads every row but keeps only the values of the last one, so when several rows come
        /// back (for example one per exemption) the earlier rows are overwritten. Returns null when
        /// the cursor is empty.
        /// </summary>
        public Issuer GetSubmissionIssuerByCusip6(string cusip6)
        {    
            Issuer issuer = null;
            using (IDbConnection connection = Database.Instance.ReadConnection)
            {
                connection.Open();
                using (IDbCommand sql = connection.CreateCommand())
                {
                    sql.CommandText = "pkg_issuer.sp_get_submission_issuer_info";
                    sql.CommandType = CommandType.StoredProcedure;
                    sql.BindByName();
                    sql.AddParameter("p_cusip6", ODT.VARCHAR2, cusip6);
                    sql.AddOutputParameter("p_subm_issuer_detail", ODT.REF_CURSOR);
                    sql.AddOutputParameter("p_db_result", ODT.NUMBER);
                    using (IDataReader reader = sql.ExecuteReader())
                    {
                        // Don't do "if" here!  The request should return multiple rows 
                        // in case there are multiple exemptions for a single issuer!!
                        while (reader.Read())
                        {
                            // The name prefers sm_issuer_name and falls back to issuer_name when
                            // that column is null or empty. The legal name comes out as an empty
                            // string in the same case.
                            issuer = new Issuer
                            {
                                IssuerName = String.IsNullOrEmpty(reader["sm_issuer_name"].ToString()) ?
                                    reader["issuer_name"].ToString() : reader["sm_issuer_name"].ToString(),
                                LatestLegalIssuerName = string.IsNullOrEmpty(reader["legal_issuer_name"].ToString())
                                    ? string.Empty : reader["legal_issuer_name"].ToString(),
                                State = reader["state"].ToString(),
                                Cusip6 = reader["cusip6"].ToString()
                            };
                        }
                    }
                }
            }
            return issuer;
        }

        /// <summary>
        /// Never returns null. The result starts as an issuer holding only the requested CUSIP6, so
        /// with no rows its name and state stay unset and no securities are added.
        /// </summary>
        public IssuerWithSecurities GetIssuerDetailsWithSecuritiesForAGivenCusip(string cusip6)
        {
            var issuerWithSecurities = new IssuerWithSecurities { Issuer = new Issuer { Cusip6 = cusip6 } };
            using (var connection = Database.Instance.ReadConnection)
            {
                connection.Open();
                using (IDbCommand sql = connection.CreateCommand())
                {
                    sql.CommandText = "pkg_issuer.sp_get_issuer_securities_sm";
                    sql.CommandType = CommandType.StoredProcedure;
                    sql.BindByName();
                    sql.AddParameter("p_cusip6", ODT.VARCHAR2, cusip6);
                    sql.AddOutputParameter("p_issuer_securities_list", ODT.REF_CURSOR);
                    sql.AddOutputParameter("p_db_result", ODT.NUMBER);
                    using (IDataReader reader = sql.ExecuteReader())
                    {
                        while (reader.Read()) {
                            // Name and state come from the first row whose issuer_desc_csb is a
                            // non-null string. The "as string" cast turns a null into null, which
                            // leaves the name empty, so the next row is tried and the state is
                            // overwritten again.
                            if (string.IsNullOrEmpty(issuerWithSecurities.Issuer.IssuerName))
                            {
                                issuerWithSecurities.Issuer.IssuerName = reader["issuer_desc_csb"] as string;
                                issuerWithSecurities.Issuer.State = reader["state_code_csb"] as string;
                            }
                            var issuerCusip = reader["cusip_issuer"] as string;
                            // The nine-character CUSIP is the three columns joined in order, e.g.
                            // "123456", "AB" and "7" give "123456AB7". A null column adds nothing,
                            // because string.Format prints null as empty.
                            var cusip9 = string.Format("{0}{1}{2}", issuerCusip, reader["cusip_issue"] as string, reader["issue_check"] as string);
                            var submitterSecurity = new SubmitterSecurity(new Security(cusip9) { Cusip6 = issuerCusip });
                            issuerWithSecurities.SubmitterSecurities.Add(submitterSecurity);
                        }
                    }
                }
            }
            return issuerWithSecurities;
        }
    }
}
