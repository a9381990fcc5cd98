/*
 * Serializable G37 submission document record with ids, type, status, order, posting and update
 * stamps, and an attached SubmissionFile, which can be copied through Clone.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace NorroRen.BusinessModel.Model.G37
{
    [Serializable]
    [ExcludeFromCodeCoverage]
    public class G37Document : IG37Document, ICloneable, IDocument
    {
        public String DocumentId { get; set; }
        public String TransactionId { get; set; }
        public String SubmissionId { get; set; }
        public String DocumentType { get; set; }
        public String DocumentStatus { get; set; }
        public Int32 DocumentOrder { get; set; }
        public String DocumentDesc { get; set; }
        public DateTime PostingDateTime { get; set; }
        public DateTime UpdateDate { get; set; }
        public String UpdateUser { get; set; }
        public Boolean IsPublished { get; set; }
        public Boolean PostingDateTimeToChange { get; set; }
        public String IsDocumentSigned { get; set; }
        public DateTime? ReceiveDate { get; set; }
        public String Status { get; set; }

        public SubmissionFile SubmissionFile { get; set; }

        /// <summary>
        /// MemberwiseClone makes a shallow copy. Value fields are duplicated, but the
        /// SubmissionFile reference is shared, so changes made through that object appear in both
        /// copies.
        /// </summary>
        public object Clone()
        {
            return MemberwiseClone();
        }
    }
}
