/*
 * Reads issuer home page data through named stored procedures and maps the returned rows onto DTOs
 * or simple values. Each public query follows the same path. It opens a read connection and builds
 * a stored-procedure command with parameters bound by name. It adds the p_data cursor and
 * p_db_result outputs, executes, and copies columns from the first row or from every row into new
 * objects. Using blocks dispose the connection, command and reader before any result leaves the
 * method. GetIssues runs through the generic ReadStoredProcedureResult helper and the connection
 * factory given to the constructor, while every other query opens Database.Instance.ReadConnection
 * itself. A feature switch, read once at construction, decides whether the three CD document
 * queries pick up extra audit date columns.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using Emma.Config;
using NorroRen.Business.DataAccess.DTO;
using NorroRen.Business.Utility;
using NorroRen.BusinessModel.Model.Search;

namespace NorroRen.Business.DataAccess.DAO
{
    /// <summary>
    /// Keeps no per-call state: both readonly fields are fixed in the constructor and each query
    /// opens and disposes its own connection.
    /// </summary>
    public class IssuerHomePageDAO : IIssuerHomePageDAO
    {
        /// <summary>
        /// Connection factory used only by ReadStoredProcedureResult, so it only affects GetIssues;
        /// each invocation must return a new, unopened connection because the helper opens it and
        /// disposes it.
        /// </summary>
        private readonly Func<IDbConnection> _getConnection;
        /// <summary>
        /// Snapshot of the "CDAudit" switch taken at construction; changing the switch later has no
        /// effect on an existing instance until a new one is created.
        /// </summary>
        private readonly bool _cdAuditEnabled;

        /// <summary>
        /// Parameterless constructor wires the shared read connection and a default
        /// FeatureSetSwitch through the main constructor, so the switch lookup happens here too.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
        public IssuerHomePageDAO() : this(() => Database.Instance.ReadConnection, new FeatureSetSwitch())
        {
        }

        /// <summary>
        /// The switch is queried immediately, so featureSwitch must be non-null and usable at
        /// construction time; getConnection is stored without being called.
        /// </summary>
        public IssuerHomePageDAO(Func<IDbConnection> getConnection, IFeatureSetSwitch featureSwitch)
        {
            _getConnection = getConnection;
            _cdAuditEnabled = featureSwitch.IsEnabled("CDAudit");
        }

        /// <summary>
        /// Returns the contact details for one issuer home page id, or null when the procedure
        /// yields no row; only the first row is mapped even if several come back.
        /// </summary>
        public IssuerContact GetIssuerContact(string ihomeIssuerId)
        {
            using (var connection = Database.Instance.ReadConnection)
            {
                connection.Open();
                using (var command = connection.CreateCommand())
                {
                    command.CommandText = "pkg_issuer_home_page.sp_get_issuer_contact";
                    command.CommandType = CommandType.StoredProcedure;
                    // Binding by name lets the parameters below be added in any order regardless
                    // of the procedure's declared order; every query in this class relies on it.
                    command.BindByName(true);
                    command.AddParameter("p_issuer_homepage_id", ODT.TEXT, ihomeIssuerId);
                    // The reader opened below yields the rows the procedure returns through this
                    // p_data cursor output, which is why every query declares it before executing.
                    command.AddOutputParameter("p_data", ODT.CURSOR);
                    command.AddOutputParameter("p_db_result", ODT.INT);

                    using (var reader = command.ExecuteReader())
                    {
                        if (reader.Read())
                        {
                            // Text columns use "as string", so a database null becomes null rather
                            // than an empty string. The two flags are true only for an exact "Y":
                            // null, "N" or lowercase "y" all give false. IssuerHomePageId is
                            // copied from the argument, not read from the row.
                            return
                                new IssuerContact
                                {
                                    TorrotoId= reader["torroto_id"] as string,
                                    IssuerState = reader["issuer_state"] as string,
                                    IssuerType = reader["issuer_type"] as string,
                                    IssuerHomePageName = reader["issuer_homepage_name"] as string,
                                    PointOfContact = reader["point_of_contact"] as string,
                                    Address = reader["contact_address"] as string,
                                    City = reader["contact_city"] as string,
                                    State = reader["contact_state"] as string,
                                    Zip = reader["contact_zip_code"] as string,
                                    Phone = reader["contact_phone_number"] as string,
                                    PhoneExt = reader["contact_phone_ext"] as string,
                                    Email = reader["contact_email_address"] as string,
                                    DisplayPresale = (reader["show_presale_flag"] as string) == "Y",
                                    AutoAssign = (reader["auto_assign_flag"] as string) == "Y",
                                    AdditionalContact1 = reader["addl_info_contact1"] as string,
                                    AdditionalContact1Url = reader["addl_info_contact1_url"] as string,
                                    AdditionalContact2 = reader["addl_info_contact2"] as string,
                                    AdditionalContact2Url = reader["addl_info_contact2_url"] as string,
                                    PayingAgent = reader["paying_agent"] as string,
                                    PayingAgentUrl = reader["paying_agent_url"] as string,
                                    AdditionContactOther = reader["addl_info_contact3"] as string,
                                    AdditionContactOtherUrl = reader["addl_info_contact3_url"] as string,
                                    IssuerHomePageId = ihomeIssuerId,
                                };
                        }
                    }
                }
            }
            // Reached when the reader has no first row; callers must handle a null contact.
            return null;
        }

        /// <summary>
        /// Lists every URL row for one issuer home page, stamping each with the id that was asked
        /// for; no rows gives an empty list, never null.
        /// </summary>
        public List<IssuerUrl> GetIssuerUrls(string issuerHomePageId)
        {
            var urls = new List<IssuerUrl>();
            using (var connection = Database.Instance.ReadConnection)
            {
                connection.Open();
                using (var command = connection.CreateCommand())
                {
                    command.CommandText = "pkg_issuer_home_page.sp_get_issuer_urls";
                    command.CommandType = CommandType.StoredProcedure;
                    command.BindByName(true);
                    command.AddParameter("p_issuer_homepage_id", ODT.TEXT, issuerHomePageId);
                    command.AddOutputParameter("p_data", ODT.CURSOR);
                    command.AddOutputParameter("p_db_result", ODT.INT);

                    using (var reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            // The explicit decimal unboxing needs issuer_url_num to arrive as a
                            // non-null decimal; a database null or any other numeric type throws
                            // InvalidCastException and aborts the whole list.
                            urls.Add(new
                                IssuerUrl
                            {
                                IssuerHomePageId = issuerHomePageId,
                                UrlNumber = (decimal)reader["issuer_url_num"],
                                Url = reader["url"] as string,
                                DisplayText = reader["url_display_text"] as string
                            });
                        }
                    }
                    return urls;
                }
            }
        }

        /// <summary>
        /// Lists the issuers the procedure returns for one state code, in the order the rows
        /// arrive.
        /// </summary>
        public List<StateIssuer> GetStateIssuers(string state)
        {
            var issuers = new List<StateIssuer>();
            using (var connection = Database.Instance.ReadConnection)
            {
                connection.Open();
                using (var command = connection.CreateCommand())
                {
                    command.CommandText = "pkg_issuer_home_page.sp_get_state_issuers_nc";
                    command.CommandType = CommandType.StoredProcedure;
                    command.BindByName(true);
                    command.AddParameter("p_state", ODT.TEXT, state);
                    command.AddOutputParameter("p_data", ODT.CURSOR);
                    command.AddOutputParameter("p_db_result", ODT.INT);

                    using (var reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            // The torroto_id column fills the MSRBID property here, while other
                            // queries map the same column to a property named TorrotoId.
                            issuers.Add(new
                                StateIssuer
                            {
                                Id = reader["id"] as string,
                                MSRBID = reader["torroto_id"] as string,
                                IdType = reader["id_type"] as string,
                                IssuerType = reader["issuer_type"] as string,
                                IssuerName = reader["issuer_name"] as string
                            });
                        }
                    }
                    return issuers;
                }
            }
        }

        /// <summary>
        /// Runs the v2 issues procedure through the shared helper, passing the parameter builder
        /// and row mapper as delegates; the helper already returns a List, and ToList copies it
        /// into the declared return type.
        /// </summary>
        public List<IssuerIssue> GetIssues(string id, string type)
        {
            var spName = "pkg_issuer_home_page.sp_get_issuer_issues_nc_v2";

            return ReadStoredProcedureResult<IssuerIssue>(
                spName,
                "IssuerHomePageDAO:GetIssues",
                command => AddParametersForGetIssues(command, id, type),
                MapIssuerIssue)
                    .ToList();
        }

        /// <summary>
        /// Generic skeleton for cursor-reading procedures: addParameters receives the prepared
        /// command before execution and mapDatabaseRecord turns each row into a T. The spError
        /// argument is not used in the body. All rows are buffered before the connection closes, so
        /// callers can enumerate the result after disposal.
        /// </summary>
        private IEnumerable<T> ReadStoredProcedureResult<T>(string spName, string spError, Action<IDbCommand> addParameters, Func<IDataRecord, T> mapDatabaseRecord)
        {
            var returnData = new List<T>();
            // Uses the injected factory rather than Database.Instance, which is what lets the
            // constructor's getConnection replace the database for GetIssues.
            using (var connection = _getConnection())
            {
                connection.Open();
                using (var command = connection.CreateCommand())
                {
                    command.CommandText = spName;
                    command.CommandType = CommandType.StoredProcedure;
                    command.BindByName(true);

                    // Runs after CommandType and BindByName are set, so the delegate only has to
                    // add parameters, including the output cursor the reader depends on.
                    addParameters(command);

                    using (var reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            // The reader itself is passed as the current record, so the mapper
                            // must copy values out immediately and not keep the reference, because
                            // the reader advances and is then disposed.
                            returnData.Add(mapDatabaseRecord(reader));
                        }
                    }
                }
            }
            return returnData;
        }

        /// <summary>
        /// All six fields use "as" conversions, so nulls, and dates that arrive as some other type,
        /// become null instead of throwing.
        /// </summary>
        private static IssuerIssue MapIssuerIssue(IDataRecord record)
        {
            return new IssuerIssue()
            {
                IssueId = record["issue_id"] as string,
                DatedDate = record["dated_date"] as DateTime?,
                IssueDesc = record["issue_desc"] as string,
                IssueMaturedInd = record["issue_matured_ind"] as string,
                MinMaturityDate = record["min_maturity_date"] as DateTime?,
                MaxMaturityDate = record["max_maturity_date"] as DateTime?
            };
        }

        /// <summary>
        /// Adds the two inputs plus the standard p_data cursor and p_db_result outputs; without the
        /// cursor the helper's reader would have no rows.
        /// </summary>
        private static void AddParametersForGetIssues(IDbCommand cmd, string id, string type)
        {
            cmd.AddParameter("p_id", ODT.TEXT, id);
            cmd.AddParameter("p_type", ODT.TEXT, type);
            cmd.AddOutputParameter("p_data", ODT.CURSOR);
            cmd.AddOutputParameter("p_db_result", ODT.INT);
        }

        /// <summary>
        /// Looks up only the name and state for an issuer by its id and returns them in a mostly
        /// empty IssuerContact, or null when no row comes back.
        /// </summary>
        public IssuerContact GetIHomeIssuer(string groupId)
        {
            using (var connection = Database.Instance.ReadConnection)
            {
                connection.Open();
                using (var command = connection.CreateCommand())
                {
                    command.CommandText = "pkg_issuer_home_page.sp_get_issuer_by_ihome_id";
                    command.CommandType = CommandType.StoredProcedure;
                    command.BindByName(true);
                    command.AddParameter("p_ihome_issuer_id", ODT.TEXT, groupId);
                    command.AddOutputParameter("p_data", ODT.CURSOR);
                    command.AddOutputParameter("p_db_result", ODT.INT);

                    using (var reader = command.ExecuteReader())
                    {
                        if (reader.Read())
                        {
                            // ToString on a database null yields an empty string, so these two
                            // fields are never null, unlike the "as string" mapping in
                            // GetIssuerContact.
                            return
                                new IssuerContact
                                {
                                    IssuerHomePageName = reader["issuer_name"].ToString(),
                                    IssuerState = reader["issuer_state"].ToString()
                                };
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the trades for an issuer id and type whose window is bounded by fromDate and
        /// toDate, which are passed as dates to the procedure.
        /// </summary>
        public List<SearchResultTrade> GetTrades(string id, string type, DateTime fromDate, DateTime toDate)
        {
            var trades = new List<SearchResultTrade>();
            using (var connection = Database.Instance.ReadConnection)
            {
                connection.Open();
                using (var command = connection.CreateCommand())
                {
                    command.CommandText = "pkg_issuer_home_page.sp_get_trades_v1";
                    command.CommandType = CommandType.StoredProcedure;
                    command.BindByName(true);
                    command.AddParameter("p_id", ODT.TEXT, id);
                    command.AddParameter("p_type", ODT.TEXT, type);
                    // Any time-of-day part in the DateTime arguments is passed along; whether it
                    // matters depends on how the procedure compares dates.
                    command.AddParameter("p_from_date", ODT.DATE, fromDate);
                    command.AddParameter("p_to_date", ODT.DATE, toDate);
                    command.AddOutputParameter("p_data", ODT.CURSOR);
                    command.AddOutputParameter("p_db_result", ODT.INT);

                    using (var reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            // Numeric columns go through AsDouble, which accepts float, double,
                            // decimal or parseable text and turns database nulls into null.
                            // interest_rate is read twice: once as a number and once as display
                            // text. In .NET custom numeric format syntax the backslash makes % a
                            // literal character instead of a scale-by-100 specifier, so 4.125
                            // shows as "4.125%" and not "412.5%". CalcPrice uses "as decimal?", so
                            // a non-decimal value silently becomes null.
                            var trade =
                                new SearchResultTrade
                                {
                                    SecurityDescriptionText = reader["issue_desc"] as string,
                                    SecurityIdText = reader["security_id"] as string,
                                    TradeDateTime = reader["trade_date_time"] as DateTime?,
                                    MaturityDateText = (reader["maturity_date"] as DateTime?).FormatNullable("MM/dd/yyyy"),
                                    InterestRateText = (AsDouble(reader, "interest_rate")).FormatNullable(@"#.###\%"),
                                    Price = AsDouble(reader, "price"),
                                    Yield = AsDouble(reader, "yield"),
                                    InterestRate = AsDouble(reader, "interest_rate"),
                                    TradeAmount = AsDouble(reader, "trade_amount"),
                                    TradeType = reader["trade_type"] as string,
                                    WhenIssuedInd = reader["when_issued_ind"] as string,
                                    BrokersBrokerInd = reader["brokers_broker_ind"] as string,
                                    WeightedPriceInd = reader["weighted_price_ind"] as string,
                                    LOPTInd = reader["lopt_ind"] as string,
                                    ATSInd = reader["ats_ind"] as string,
                                    NTBCInd = reader["ntbc_ind"] as string,
                                    CalcType = reader["calc_type"] as string,
                                    CalcDate = reader["calc_date_param"] as DateTime?,
                                    CalcPrice = reader["calc_price_param"] as decimal?,
                                    UnableToValidateInd = reader["unable_to_validate_flag"] as string
                                };

                            trades.Add(trade);
                        }
                    }
                }
            }
            return trades;
        }

        /// <summary>
        /// Returns the last trade date from the first row. It returns null when there is no row,
        /// and also when that column is null or not a DateTime.
        /// </summary>
        public DateTime? GetIssuerLastTradeDate(string id, string type)
        {
            using (var connection = Database.Instance.ReadConnection)
            {
                connection.Open();
                using (var command = connection.CreateCommand())
                {
                    command.CommandText = "pkg_issuer_home_page.sp_get_last_trade_date";
                    command.CommandType = CommandType.StoredProcedure;
                    command.BindByName(true);
                    command.AddParameter("p_id", ODT.TEXT, id);
                    command.AddParameter("p_type", ODT.TEXT, type);
                    command.AddOutputParameter("p_data", ODT.CURSOR);
                    command.AddOutputParameter("p_db_result", ODT.INT);

                    using (var reader = command.ExecuteReader())
                    {
                        if (reader.Read())
                        {
                            return reader["last_trade_date"] as DateTime?;
                        }
                    }

                    return null;
                }
            }
        }

        /// <summary>
        /// Lists the issuer's OS documents; text columns use ToString, so database nulls become
        /// empty strings while the dates stay nullable.
        /// </summary>
        public List<IssuerDocument> GetIssuerOS(string id, string type)
        {
            var issuerDocuments = new List<IssuerDocument>();
            using (var connection = Database.Instance.ReadConnection)
            {
                connection.Open();
                using (var command = connection.CreateCommand())
                {
                    command.CommandText = "pkg_issuer_home_page.sp_get_issuer_os_nc_v2";
                    command.CommandType = CommandType.StoredProcedure;
                    command.BindByName(true);
                    command.AddParameter("p_id", ODT.TEXT, id);
                    command.AddParameter("p_type", ODT.TEXT, type);
                    command.AddOutputParameter("p_data", ODT.CURSOR);
                    command.AddOutputParameter("p_db_result", ODT.INT);

                    using (var reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            // Each row becomes one document, with no de-duplication, so a file
                            // that appears on several rows appears several times.
                            issuerDocuments.Add(
                                new IssuerDocument
                                {
                                    IssueId = reader["issue_id"].ToString(),
                                    FileId = reader["file_id"].ToString(),
                                    DatedDate = reader["dated_date"] as DateTime?,
                                    IssueDesc = reader["issue_desc"].ToString(),
                                    MinMaturityDate = reader["min_maturity_date"] as DateTime?,
                                    MaxMaturityDate = reader["max_maturity_date"] as DateTime?,
                                    FilePostingDate = reader["file_posting_date"] as DateTime?
                                });
                        }
                    }
                }
            }
            return issuerDocuments;
        }

        /// <summary>
        /// Returns the financial CD documents within numDays for an issuer. The rows are mapped by
        /// MapIssuerCdDocs, which is shared with the event and ABS variants.
        /// </summary>
        public List<IssuerDocument> GetIssuerCDsFinancial(string id, string type, decimal numDays)
        {
            var returnData = new List<IssuerDocument>();
            using (var connection = Database.Instance.ReadConnection)
            {
                connection.Open();
                using (var command = connection.CreateCommand())
                {
                    command.CommandText = "pkg_issuer_home_page.sp_get_issuer_cd_fin_nc_v2";
                    command.CommandType = CommandType.StoredProcedure;
                    command.BindByName(true);
                    command.AddParameter("p_id", ODT.TEXT, id);
                    command.AddParameter("p_type", ODT.TEXT, type);
                    // numDays is a decimal but is bound with the INT type; a fractional value is
                    // handed to the provider as is.
                    command.AddParameter("p_num_days", ODT.INT, numDays);
                    command.AddOutputParameter("p_data", ODT.CURSOR);
                    command.AddOutputParameter("p_db_result", ODT.INT);

                    using (var reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            // The mapper appends to returnData itself rather than returning an
                            // object, so each row adds exactly one document.
                            MapIssuerCdDocs(reader, returnData);
                        }
                    }
                }
            }
            return returnData;
        }

        /// <summary>
        /// Same shape as GetIssuerCDsFinancial but calls the event procedure; the audit columns are
        /// picked up only if this procedure returns them and the switch is on.
        /// </summary>
        public List<IssuerDocument> GetIssuerCDsEvent(string id, string type, decimal numDays)
        {
            var returnData = new List<IssuerDocument>();
            using (var connection = Database.Instance.ReadConnection)
            {
                connection.Open();
                using (var command = connection.CreateCommand())
                {
                    command.CommandText = "pkg_issuer_home_page.sp_get_isur_cdevt_undis_nc_v2";
                    command.CommandType = CommandType.StoredProcedure;
                    command.BindByName(true);
                    command.AddParameter("p_id", ODT.TEXT, id);
                    command.AddParameter("p_type", ODT.TEXT, type);
                    command.AddParameter("p_num_days", ODT.INT, numDays);
                    command.AddOutputParameter("p_data", ODT.CURSOR);
                    command.AddOutputParameter("p_db_result", ODT.INT);

                    using (var reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            MapIssuerCdDocs(reader, returnData);
                        }
                    }
                }
            }
            return returnData;
        }

        /// <summary>
        /// Same shape as the other CD queries but calls the ABS procedure, still using the shared
        /// MapIssuerCdDocs row mapper.
        /// </summary>
        public List<IssuerDocument> GetIssuerCDsABS(string id, string type, decimal numDays)
        {
            var returnData = new List<IssuerDocument>();

            using (var connection = Database.Instance.ReadConnection)
            {
                connection.Open();
                using (var command = connection.CreateCommand())
                {
                    command.CommandText = "pkg_issuer_home_page.sp_get_issuer_cd_abs_nc";
                    command.CommandType = CommandType.StoredProcedure;
                    command.BindByName(true);
                    command.AddParameter("p_id", ODT.TEXT, id);
                    command.AddParameter("p_type", ODT.TEXT, type);
                    command.AddParameter("p_num_days", ODT.INT, numDays);
                    command.AddOutputParameter("p_data", ODT.CURSOR);
                    command.AddOutputParameter("p_db_result", ODT.INT);

                    using (var reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            MapIssuerCdDocs(reader, returnData);
                        }
                    }
                }
            }
            return returnData;
        }

        /// <summary>
        /// Builds one document from the current row and appends it. The four base columns use
        /// ToString, so nulls become empty strings. It needs file_id, file_posting_date,
        /// submission_id and doc_categories to be present in every procedure that calls it.
        /// </summary>
        private void MapIssuerCdDocs(IDataReader reader, List<IssuerDocument> documents)
        {
            var document = new IssuerDocument
            {
                FileId = reader["file_id"].ToString(),
                FilePostingDate = reader["file_posting_date"] as DateTime?,
                SubmissionId = reader["submission_id"].ToString(),
                DocCategories = reader["doc_categories"].ToString()
            };

            // Both audit reads check that the column exists first, so procedures that do not
            // return these columns keep working with the switch on; with the switch off neither
            // column is touched.
            if (_cdAuditEnabled && DBUtil.ReaderContainsFieldName(reader, "last_submission_date"))
            {
                document.LastModifiedDate = reader["last_submission_date"] as DateTime?;
            }
            // Overrides the posting date already set from file_posting_date. If orig_posting_date
            // exists but is null, FilePostingDate ends up null even though file_posting_date had a
            // value.
            if (_cdAuditEnabled && DBUtil.ReaderContainsFieldName(reader, "orig_posting_date"))
            {
                document.FilePostingDate = reader["orig_posting_date"] as DateTime?;
            }
            documents.Add(document);
        }

        /// <summary>
        /// Yes/no probe: true only when the first row's HAS_ABS is exactly "Y"; no row, a null or
        /// any other text gives false.
        /// </summary>
        public bool HasIssuerCDsABS(string id, string type, decimal numDays)
        {
            using (var connection = Database.Instance.ReadConnection)
            {
                connection.Open();
                using (var command = connection.CreateCommand())
                {
                    command.CommandText = "pkg_issuer_home_page.sp_issuer_has_cd_abs_nc";
                    command.CommandType = CommandType.StoredProcedure;
                    command.BindByName(true);
                    command.AddParameter("p_id", ODT.TEXT, id);
                    command.AddParameter("p_type", ODT.TEXT, type);
                    command.AddParameter("p_num_days", ODT.INT, numDays);
                    command.AddOutputParameter("p_data", ODT.CURSOR);
                    command.AddOutputParameter("p_db_result", ODT.INT);

                    using (var reader = command.ExecuteReader())
                    {
                        if (reader.Read())
                        {
                            // ToString on a database null gives an empty string, so a null flag
                            // compares as false instead of throwing.
                            return reader["HAS_ABS"].ToString() == "Y";
                        }
                    }
                    return false;
                }
            }
        }

        /// <summary>
        /// Returns flags keyed "hasABS" and "hasBLD" from the first row; when no row comes back the
        /// dictionary is empty and holds neither key.
        /// </summary>
        public Dictionary<string, bool> HasIssuerCDsABSBLD(string id, string type, decimal numDays)
        {
            var returnData = new Dictionary<string, bool>();
            using (var connection = Database.Instance.ReadConnection)
            {
                connection.Open();
                using (var command = connection.CreateCommand())
                {
                    command.CommandText = "pkg_issuer_home_page.sp_issuer_has_cd_abs_bl_nc";
                    command.CommandType = CommandType.StoredProcedure;
                    command.BindByName(true);
                    command.AddParameter("p_id", ODT.TEXT, id);
                    command.AddParameter("p_type", ODT.TEXT, type);
                    command.AddParameter("p_num_days", ODT.INT, numDays);
                    command.AddOutputParameter("p_data", ODT.CURSOR);
                    command.AddOutputParameter("p_db_result", ODT.INT);

                    using (var reader = command.ExecuteReader())
                    {
                        // Add would throw on a duplicate key, but only one row is read and each
                        // key is added once, so it cannot repeat here.
                        if (reader.Read())
                        {
                            returnData.Add("hasABS", reader["HAS_ABS"].ToString() == "Y");
                            returnData.Add("hasBLD", reader["HAS_BLD"].ToString() == "Y");
                        }
                    }
                }
            }
            return returnData;
        }

        /// <summary>
        /// Unlike the other queries, this one reads no cursor: it executes without a reader and
        /// takes the state name from a text output parameter.
        /// </summary>
        public string GetCommonStateName(string state)
        {
            using (var connection = Database.Instance.ReadConnection)
            {
                connection.Open();
                using (var command = connection.CreateCommand())
                {
                    command.CommandText = "pkg_issuer_home_page.sp_get_common_state_name";
                    command.CommandType = CommandType.StoredProcedure;
                    command.BindByName(true);
                    command.AddParameter("p_state", ODT.TEXT, state);
                    // The output parameter is sized to 50, which caps the length of the name the
                    // procedure can hand back.
                    var commonStateName = command.AddOutputParameter("p_data", ODT.TEXT, 50);
                    command.AddOutputParameter("p_db_result", ODT.INT);
                    command.ExecuteNonQuery();

                    // The null-coalescing step guarantees callers a non-null string, returning
                    // empty when no name came back.
                    return commonStateName.AsString() ?? string.Empty;
                }
            }
        }

        /// <summary>
        /// Lists refunding documents for an issuer. Text columns use ToString, so nulls become
        /// empty strings; the posting date stays nullable.
        /// </summary>
        public List<IssuerRefunding> GetIssuerRefundings(string id, string type)
        {
            var returnData = new List<IssuerRefunding>();
            using (var connection = Database.Instance.ReadConnection)
            {
                connection.Open();
                using (var command = connection.CreateCommand())
                {
                    command.CommandText = "pkg_issuer_home_page.sp_get_issuer_refundings";
                    command.CommandType = CommandType.StoredProcedure;
                    command.BindByName(true);
                    command.AddParameter("p_id", ODT.TEXT, id);
                    command.AddParameter("p_type", ODT.TEXT, type);
                    command.AddOutputParameter("p_data", ODT.CURSOR);
                    command.AddOutputParameter("p_db_result", ODT.INT);

                    using (var reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            returnData.Add(new IssuerRefunding
                            {
                                IssueId = reader["issue_id"].ToString(),
                                IssueDesc = reader["issue_desc"].ToString(),
                                FileId = reader["file_id"].ToString(),
                                FilePostingDate = reader["file_posting_date"] as DateTime?
                            });
                        }
                    }
                }
            }

            return returnData;
        }

        /// <summary>
        /// Lists presale documents for one torroto id. The reader's posting_date_time column fills
        /// FilePostingDate.
        /// </summary>
        public List<IssuerPresale> GetPS(string torrotoId)
        {
            var issuerPs = new List<IssuerPresale>();
            using (var connection = Database.Instance.ReadConnection)
            {
                connection.Open();
                using (var command = connection.CreateCommand())
                {
                    command.CommandText = "pkg_issuer_home_page.sp_get_issuer_presale";
                    command.CommandType = CommandType.StoredProcedure;
                    command.BindByName(true);
                    // Takes the torroto id rather than the id/type pair the trade and document
                    // queries use.
                    command.AddParameter("p_torroto_id", ODT.TEXT, torrotoId);
                    command.AddOutputParameter("p_data", ODT.CURSOR);
                    command.AddOutputParameter("p_db_result", ODT.INT);

                    using (var reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            issuerPs.Add(
                                new IssuerPresale
                                {
                                    SubmissionId = reader["submission_id"].ToString(),
                                    IssueDesc = reader["issue_desc"].ToString(),
                                    FilePostingDate = reader["posting_date_time"] as DateTime?,
                                    DatedDate = reader["dated_date"] as DateTime?,
                                });
                        }
                    }
                }
            }
            return issuerPs;
        }

        /// <summary>
        /// Finds issuer home pages linked to a nine-character CUSIP. All four fields use ToString,
        /// so a null column becomes an empty string.
        /// </summary>
        public List<IHomeIssuer> GetIssuerHomepagesByC9(string cusip9)
        {
            var returnData = new List<IHomeIssuer>();
            using (var connection = Database.Instance.ReadConnection)
            {
                connection.Open();
                using (var command = connection.CreateCommand())
                {
                    command.CommandText = "pkg_issuer_home_page.sp_get_issuer_info_for_cusip";
                    command.CommandType = CommandType.StoredProcedure;
                    command.BindByName(true);
                    command.AddParameter("p_cusip9", ODT.TEXT, cusip9);
                    command.AddOutputParameter("p_data", ODT.CURSOR);
                    command.AddOutputParameter("p_db_result", ODT.INT);

                    using (var reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            returnData.Add(
                                new IHomeIssuer
                                {
                                    IHomeIssuerId = reader["id"].ToString(),
                                    IdType = reader["id_type"].ToString(),
                                    IssuerName = reader["issuer_name"].ToString(),
                                    TorrotoId = reader["torroto_id"].ToString(),
                                });
                        }
                    }
                }
            }
            return returnData;
        }

        /// <summary>
        /// Six-character CUSIP variant of the lookup above, using the V2 procedure; it maps rows to
        /// IHomeIssuer exactly as the nine-character version does.
        /// </summary>
        public List<IHomeIssuer> GetIssuerHomepagesByC6(string cusip6)
        {
            var spName = "pkg_issuer_home_page.sp_get_issuer_for_cusip6_V2";

            var list = new List<IHomeIssuer>();
            using (var connection = Database.Instance.ReadConnection)
            {
                connection.Open();
                using (var command = connection.CreateCommand())
                {
                    command.CommandText = spName;
                    command.CommandType = CommandType.StoredProcedure;
                    command.BindByName(true);
                    command.AddParameter("p_cusip6", ODT.TEXT, cusip6);
                    command.AddOutputParameter("p_data", ODT.CURSOR);
                    command.AddOutputParameter("p_db_result", ODT.INT);

                    using (var reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            list.Add(
                                new IHomeIssuer
                                {
                                    IHomeIssuerId = reader["id"].ToString(),
                                    IdType = reader["id_type"].ToString(),
                                    IssuerName = reader["issuer_name"].ToString(),
                                    TorrotoId = reader["torroto_id"].ToString(),
                                });
                        }
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// Finds issuer home pages linked to a submission id, with the same IHomeIssuer row mapping
        /// as the CUSIP lookups.
        /// </summary>
        public List<IHomeIssuer> GetIssuerHomepagesBySubm(string submissionId)
        {
            var spName = "pkg_issuer_home_page.sp_get_issuer_by_subm";

            var list = new List<IHomeIssuer>();
            using (var connection = Database.Instance.ReadConnection)
            {
                connection.Open();
                using (var command = connection.CreateCommand())
                {
                    command.CommandText = spName;
                    command.CommandType = CommandType.StoredProcedure;
                    command.BindByName(true);
                    command.AddParameter("p_submission_id", ODT.TEXT, submissionId);
                    command.AddOutputParameter("p_data", ODT.CURSOR);
                    command.AddOutputParameter("p_db_result", ODT.INT);

                    using (var reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            list.Add(
                                new IHomeIssuer
                                {
                                    IHomeIssuerId = reader["id"].ToString(),
                                    IdType = reader["id_type"].ToString(),
                                    IssuerName = reader["issuer_name"].ToString(),
                                    TorrotoId = reader["torroto_id"].ToString(),
                                });
                        }
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// Lists issuer URLs found through a nine-character CUSIP rather than a home page id.
        /// </summary>
        public List<IssuerUrl> GetIssuerUrlsByCusip9(string cusip9)
        {
            var urls = new List<IssuerUrl>();
            using (var connection = Database.Instance.ReadConnection)
            {
                connection.Open();
                using (var command = connection.CreateCommand())
                {
                    command.CommandText = "pkg_issuer_home_page.sp_get_issuer_urls_cusip";
                    command.CommandType = CommandType.StoredProcedure;
                    command.BindByName(true);
                    command.AddParameter("p_CUSIP9", ODT.TEXT, cusip9);
                    command.AddOutputParameter("p_data", ODT.CURSOR);
                    command.AddOutputParameter("p_db_result", ODT.INT);

                    using (var reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            // IssuerHomePageId is left unset here, and the decimal unboxing throws
                            // if issuer_url_num is null or not a decimal, as in GetIssuerUrls.
                            urls.Add(new
                                IssuerUrl
                            {
                                UrlNumber = (decimal)reader["issuer_url_num"],
                                Url = reader["url"] as string,
                                DisplayText = reader["url_display_text"] as string,
                            });
                        }
                    }
                }
            }
            return urls;
        }

        /// <summary>
        /// Finds issuer home pages for an issue identified by hash, issue id and transaction id,
        /// all passed to the procedure as given, nulls included.
        /// </summary>
        public List<IHomeIssuer> GetIssuerHomepagesByIssue(string issueHash, string issueId, string transactionId)
        {
            using (var connection = Database.Instance.ReadConnection)
            {
                connection.Open();
                using (var command = connection.CreateCommand())
                {
                    command.CommandText = "pkg_issuer_home_page.sp_get_issuer_for_issue";
                    command.CommandType = CommandType.StoredProcedure;
                    command.BindByName(true);
                    command.AddParameter("p_issue_hash", ODT.TEXT, issueHash);
                    command.AddParameter("p_issue_id", ODT.TEXT, issueId);
                    command.AddParameter("p_transaction_id", ODT.TEXT, transactionId);
                    command.AddOutputParameter("p_data", ODT.CURSOR);
                    command.AddOutputParameter("p_db_result", ODT.INT);

                    using (var reader = command.ExecuteReader())
                    {
                        // The list is built and returned inside the reader's using block; the
                        // disposals still run on return, and the list holds only copied values.
                        var list = new List<IHomeIssuer>();

                        while (reader.Read())
                        {
                            list.Add(
                                new IHomeIssuer
                                {
                                    IHomeIssuerId = reader["id"].ToString(),
                                    IdType = reader["id_type"].ToString(),
                                    IssuerName = reader["issuer_name"].ToString(),
                                    TorrotoId = reader["torroto_id"].ToString(),
                                });
                        }
                        return list;
                    }
                }
            }
        }

        /// <summary>
        /// Turns a column into a nullable double. Database nulls become null; float, double and
        /// decimal are converted directly; anything else is parsed from its text.
        /// </summary>
        public static double? AsDouble(IDataReader reader, string fieldName)
        {
            var rawValue = reader[fieldName];
            // Must come before the type checks because DBNull matches none of them and its
            // ToString would be an empty string, which Double.Parse rejects.
            if (Convert.IsDBNull(rawValue))
            {
                return null;
            }
            // The float widens to double, so a value like 0.1f becomes 0.100000001490116, not 0.1.
            if (rawValue is float)
            {
                return (float?)rawValue;
            }
            if (rawValue is double)
            {
                return rawValue as double?;
            }
            // Unboxing to decimal? and then converting gives the nearest double; for example
            // 4.125m becomes 4.125, and decimals with more significant digits than a double holds
            // are rounded.
            if (rawValue is decimal)
            {
                return (double?)(decimal?)rawValue;
            }
            // Fallback for other types such as int or numeric text. Parsing uses the current
            // culture, so "3,5" means 3.5 under a comma-decimal culture; text that cannot be
            // parsed throws FormatException.
            return Double.Parse(rawValue.ToString());
        }
    }
}
