/*
 * Reads submission contacts through stored procedures on the read connection. Each method opens
 * its own connection and binds the transaction id by name. It registers a ref cursor and an
 * integer result as output parameters, then maps the rows read from the cursor into
 * SubmissionContact objects. The list method takes each contact's type from a column through
 * ContactTypeMapper, while the submitter method fixes the type itself and reads the user-prefixed
 * columns. No state is kept between calls, so the methods can be called in any order.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Emma.Config;
using NorroRen.BusinessModel.Model;

namespace NorroRen.Business.DataAccess.DAO
{
    /// <summary>
    /// Reads the contacts of a submission and the submitter's own contact record. Both are looked
    /// up by transaction id.
    /// </summary>
    public class SubmissionContactDAO : ISubmissionContactDAO
    {
        /// <summary>
        /// Returns all contacts for the transaction in cursor order. The list is empty, never null,
        /// when there are none.
        /// </summary>
        public List<SubmissionContact> GetSubmissionContacts(string transactionId)
        {
            // The list is created before any database work, so a cursor with no rows gives back
            // this empty list.
            var contactList = new List<SubmissionContact>();

            // The using block disposes the connection when it ends, including when opening,
            // executing or reading throws.
            using (var con = Database.Instance.ReadConnection)
            {
                con.Open();
                using (var cmd = con.CreateCommand())
                {
                    cmd.CommandText = "pkg_submission.sp_get_submission_contacts";
                    cmd.CommandType = CommandType.StoredProcedure;
                    // With binding by name, the parameters match the procedure's arguments by
                    // their names rather than by the order of the Add calls below.
                    cmd.BindByName(true);
                    cmd.AddParameter("p_transaction_id", ODT.VARCHAR2, transactionId);
                    // The reader below walks the rows of this ref cursor, and each row becomes one
                    // contact.
                    cmd.AddOutputParameter("p_contact_list", ODT.RefCursor);
                    cmd.AddOutputParameter("p_db_result", ODT.Int32);

                    using (var reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            // ToString on a database null gives an empty string, so null columns
                            // become "" rather than null. Address2 is left unset here, unlike in
                            // the submitter record.
                            contactList.Add(new SubmissionContact
                            {
                                SubmissionContactType = ContactTypeMapper.GetEnumFromStringValue(reader["contact_type"].ToString()),
                                OrganizationName = reader["organization_name"].ToString(),
                                FirstName = reader["first_name"].ToString(),
                                LastName = reader["last_name"].ToString(),
                                Title = reader["title"].ToString(),
                                Address1 = reader["address"].ToString(),
                                City = reader["city"].ToString(),
                                State = reader["state"].ToString(),
                                ZipCode = reader["postal_code"].ToString(),
                                PhoneNumber = reader["phone_number"].ToString(),
                                PhoneNumberExtension = reader["extension"].ToString(),
                                Email = reader["email_address"].ToString(),
                                TransactionId = reader["transaction_id"].ToString()
                            });
                        }
                    }
                }
            }

            return contactList;
        }

        /// <summary>
        /// Builds the submitter's contact from the user columns of the first row, or returns null
        /// when there is no row.
        /// </summary>
        public SubmissionContact GetSubmitterContactRecordFromTransactionTable(string transactionId)
        {
            // The contact stays null unless the cursor yields a row, which is how callers can tell
            // that no submitter was found.
            SubmissionContact submissionContact = null;

            using (var con = Database.Instance.ReadConnection)
            {
                con.Open();
                using (var cmd = con.CreateCommand())
                {
                    cmd.CommandText = "pkg_cd_submission.sp_get_contact_detail";
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.BindByName(true);
                    cmd.AddParameter("p_transaction_id", ODT.VARCHAR2, transactionId);
                    cmd.AddOutputParameter("p_contact_detail", ODT.RefCursor);
                    cmd.AddOutputParameter("p_db_result", ODT.Int32);

                    using (var reader = cmd.ExecuteReader())
                    {
                        // Only the first row is read; any further rows the cursor returns are
                        // ignored.
                        if (reader.Read())
                        {
                            // The transaction id is copied from the argument rather than read from
                            // a column, and the type is always Submitter. Convert.ToString on the
                            // torroto id turns a database null into an empty string, the same as
                            // ToString on the other columns. Title is not set here.
                            submissionContact = new SubmissionContact
                                                    {
                                                        OrganizationName = reader["user_organization_name"].ToString(),
                                                        FirstName = reader["user_first_name"].ToString(),
                                                        LastName = reader["user_last_name"].ToString(),
                                                        Address1 = reader["user_address1"].ToString(),
                                                        Address2 = reader["user_address2"].ToString(),
                                                        City = reader["user_city"].ToString(),
                                                        State = reader["user_state"].ToString(),
                                                        ZipCode = reader["user_postal_code"].ToString(),
                                                        PhoneNumber = reader["user_phone"].ToString(),
                                                        PhoneNumberExtension = reader["user_extension"].ToString(),
                                                        Email = reader["user_email_address"].ToString(),
                                                        TorrotoId = Convert.ToString(reader["user_torroto_id"]),
                                                        TransactionId = transactionId,
                                                        SubmissionContactType = ContactType.Submitter
                                                    };
                        }
                    }
                }
            }

            return submissionContact;
        }

        /// <summary>
        /// The explicit interface member forwards to the public method, so both paths run the same
        /// query.
        /// </summary>
        List<SubmissionContact> ISubmissionContactDAO.GetSubmissionContacts(string transactionId)
        {
            // Calls through the interface and direct calls therefore return the same list,
            // including the empty list when no rows come back.
            return GetSubmissionContacts(transactionId);
        }
    }
}
