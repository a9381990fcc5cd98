using System;

using System.Xml.Serialization;

namespace NorroRen.BusinessModel.Model
{
    /// <summary>
    /// Contact person attached to a filing.
    /// </summary>
    [Serializable]
    public class SubmissionContact
    {
        #region Constants

        /// <summary>
        /// Suffix codes used by IdValue to tell a contact saved with a transaction ("T") from a
        /// contact taken from the user ("C").
        /// </summary>
        public const string USER_CONTACT_CODE = "C";
        public const string TRANSACTION_CONTACT_CODE = "T";

        #endregion
        #region Properties

        public string ContactId { get; set; }

        public bool NewContact { get; set; }

        /// <summary>
        /// Original XML name: Add2
        /// </summary>
        [XmlElement("Add2")]
        public string Address2 { get; set; }

        /// <summary>
        /// Original XML name: OrgNm
        /// </summary>
        [XmlElement("OrgNm")]
        public string OrganizationName { get; set; }
        
        /// <summary>
        /// Original XML name: FstNm
        /// </summary>
        [XmlElement("FstNm")]
        public string FirstName { get; set; }
        
        /// <summary>
        /// Original XML name: LstNm
        /// </summary>
        [XmlElement("LstNm")]
        public string LastName { get; set; }

        public string Title { get; set; }

        /// <summary>
        /// Original XML name: PhNo
        /// </summary>
        [XmlElement("PhNo")]
        public string PhoneNumber { get; set; }

        /// <summary>
        /// Original XML name: PhNoExt
        /// </summary>
        [XmlElement("PhNoExt")]
        public string PhoneNumberExtension { get; set; }

        /// <summary>
        /// Original XML name: Add1
        /// </summary>
        [XmlElement("Add1")]
        public string Address1 { get; set; }

        public string City { get; set; }

        public string State { get; set; }

        /// <summary>
        /// Original XML name: ZCd
        /// </summary>
        [XmlElement("ZCd")]
        public string ZipCode { get; set; }

        public string Email { get; set; }

        /// <summary>
        /// Original XML name: TranId
        /// </summary>
        [XmlElement("TranId")]
        public string TransactionId { get; set; }

        public string TorrotoId { get; set; }

        /// <summary>
        /// If either name is null, the result has a stray space. For example, "Ann" with a null
        /// last name gives "Ann ".
        /// </summary>
        public string CompleteName
        {
            get { return string.Format("{0} {1}", FirstName, LastName); }
        }

        /// <summary>
        /// A non-empty TransactionId takes priority. For example, TransactionId "42" gives "42|T".
        /// Otherwise ContactId "7" gives "7|C", and a null ContactId gives "|C".
        /// </summary>
        public string IdValue
        {
            get
            {
                //if we have a transactionId use it. If not use the contactId
                if (!string.IsNullOrEmpty(TransactionId))
                {
                    return string.Format("{0}|{1}", TransactionId, TRANSACTION_CONTACT_CODE);
                }
                
                return string.Format("{0}|{1}", ContactId, USER_CONTACT_CODE );
            }
        }

        /// <summary>
        /// Original XML name: SubContTp
        /// </summary>
        [XmlElement("SubContTp")]
        public ContactType? SubmissionContactType { get; set; }

        #endregion
    }
}
