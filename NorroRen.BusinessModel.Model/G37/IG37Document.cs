/*
 * Extends ICloneable and IDocument with type, status, ordering, signing, posting and audit fields,
 * plus an attached SubmissionFile. Implementers must also supply Clone and the IDocument members.
 */
#region
using System;
using NorroRen.Business.Utility;
#endregion

namespace NorroRen.BusinessModel.Model.G37
{
    public interface IG37Document : ICloneable, IDocument
    {
        string DocumentType { get; set; }
        string DocumentStatus { get; set; }
        Int32 DocumentOrder { get; set; }
        string DocumentDesc { get; set; }
        /// <summary>
        /// Signed state is held as a string, not a bool.
        /// </summary>
        string IsDocumentSigned { get; set; }

        DateTime PostingDateTime { get; set; }
        DateTime UpdateDate { get; set; }
        string UpdateUser { get; set; }

        bool IsPublished { get; set; }
        bool PostingDateTimeToChange { get; set; }
        SubmissionFile SubmissionFile { get; set; }
    }
}
