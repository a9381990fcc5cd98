/*
 * Reads the audit trail of one submission from emma.pkg_cd_audit.sp_get_audit_trail and returns
 * one CdAuditTrailModification per row, in cursor order. The timestamp is reformatted into display
 * text. Unlike the other DAOs, it binds only the cursor output and no p_db_result.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using Emma.Config;
using NorroRen.BusinessModel.Model;

namespace NorroRen.Business.DataAccess.DAO
{
    public class CdAuditDao : ICdAuditDao
    {
        public List<CdAuditTrailModification> GetCdAuditTrailBySubmissionId(string submissionId)
        {
            var cdAuditTrailModifications = new List<CdAuditTrailModification>();
            using (var connection = Database.Instance.ReadConnection)
            {
                connection.Open();
                using (var command = connection.CreateCommand())
                {
                    command.CommandText = "emma.pkg_cd_audit.sp_get_audit_trail";
                    command.CommandType = CommandType.StoredProcedure;
                    command.BindByName(true);

                    command.AddParameter("p_submission_id", ODT.String, submissionId);

                    command.AddOutputParameter("p_data", ODT.Cursor);

                    using (var reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            var cdAuditTrailModification = new CdAuditTrailModification
                            {
                                TransactionDateTime = DateTime.Parse(reader["transaction_date_time"].ToString()).ToString("MM/dd/yyyy hh:mm:ss tt"),
                                SubmissionObject = reader["submission_object"].ToString(),
                                ActionTaken = reader["action_taken"].ToString(),
                                AuditDetail = reader["audit_detail"].ToString(),
                                UserId = reader["user_id"].ToString(),
                                TransactionId = reader["transaction_id"].ToString(),                                
                            };

                            cdAuditTrailModifications.Add(cdAuditTrailModification);

                        }
                    }
                }
            }
            return cdAuditTrailModifications;
        }
    }
}
