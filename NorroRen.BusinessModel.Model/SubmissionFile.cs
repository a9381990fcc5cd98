/*
 * Describes one PDF file within a document: its identifiers, storage paths, size, order, dates and
 * image flags, with XmlElement names for XML serialization. FileId drives naming; when it is set,
 * FileName and the image names derive from it, with the stored name as fallback otherwise.
 * Equality compares FileId, falling back to TempFileName. The file reaches its parent through
 * Parent, cast to Document, for the posting-date fallback and for its part label among the
 * parent's current files. Chained With* methods set fields and return the instance.
 */
using System;

using System.Xml.Serialization;
using System.IO;

namespace NorroRen.BusinessModel.Model
{
    /// <summary>
    /// Equality goes through FileIdOrTempFileName, so two instances with the same FileId, or with
    /// no FileId and the same TempFileName, compare equal.
    /// </summary>
    [Serializable]
    public class SubmissionFile : IDocumentFileManager, IEquatable<SubmissionFile>
    {
        /// <summary>
        /// The stored name is used only while FileId is empty, because the FileName getter ignores
        /// it otherwise.
        /// </summary>
        private string _fileName;

        #region Backing Fields

        /// <summary>
        /// Cached posting date. While it is null, the PostingDate getter tries to fill it from the
        /// parent document.
        /// </summary>
        private DateTime? _postingDate;

        #endregion

        #region Constructors

        /// <summary>
        /// Both constructors default the sort method to DisplayOrderAsc.
        /// </summary>
        public SubmissionFile()
        {
            SortMethod = DocumentFileSortMethod.DisplayOrderAsc;
        }

        /// <summary>
        /// A non-null postingDate passed here means the parent's date is never consulted.
        /// </summary>
        public SubmissionFile(DateTime? postingDate)
        {
            SortMethod = DocumentFileSortMethod.DisplayOrderAsc;
            _postingDate = postingDate;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Original XML name: FlId
        /// </summary>
        [XmlElement("FlId")]
        public string FileId { get; set; }

        /// <summary>
        /// Original XML name: FlName
        /// </summary>
        [XmlElement("FlName")]
        public string FileName
        {
            // With FileId "123" this gives "123.pdf" whatever name was set. With FileId null or
            // empty it returns the stored name.
            get
            {
                if (!String.IsNullOrEmpty(FileId))
                {
                    return string.Format("{0}.pdf", FileId);
                } else
                {
                    return _fileName;
                }
            }
            // Setting the name has no visible effect while FileId is set.
            set
            {
                _fileName = value;
            }
        }

        /// <summary>
        /// Original XML name: FlPath
        /// </summary>
        [XmlElement("FlPath")]
        public string FilePath { get; set; }

        /// <summary>
        /// Original XML name: FlSize
        /// </summary>
        [XmlElement("FlSize")]
        public int? FileSize { get; set; }

        /// <summary>
        /// Original XML name: FlType
        /// </summary>
        [XmlElement("FlType")]
        public string FileType { get; set; }

        /// <summary>
        /// Original XML name: SubId
        /// </summary>
        [XmlElement("SubId")]
        public string SubmissionId { get; set; }

        /// <summary>
        /// Original XML name: TNExists
        /// </summary>
        [XmlElement("TNExists")]
        public bool ThumbnailExists { get; set; }

        public bool FullSizeExists { get; set; }

        /// <summary>
        /// Original XML name: FlOrd
        /// </summary>
        [XmlElement("FlOrd")]
        public int FileOrder { get; set; }

        /// <summary>
        /// Original XML name: SrcPath
        /// </summary>
        [XmlElement("SrcPath")]
        public string SourcePath { get; set; }

        /// <summary>
        /// Original XML name: SrcFl
        /// </summary>
        [XmlElement("SrcFl")]
        public string SourceFile { get; set; }

        /// <summary>
        /// Original XML name: UpUsr
        /// </summary>
        [XmlElement("UpUsr")]
        public string UpdateUser { get; set; }

        /// <summary>
        /// Original XML name: UpDt
        /// </summary>
        [XmlElement("UpDt")]
        public DateTime? UpdateDate { get; set; }

        /// <summary>
        /// Original XML name: ImgFail
        /// </summary>
        [XmlElement("ImgFail")]
        public int ImageFailure { get; set; }

        /// <summary>
        /// Original XML name: PostDTChng
        /// </summary>
        [XmlElement("PostDTChng")]
        public bool PostingDateTimeToChange { get; set; }

        [XmlIgnore]
        public string SubmissionType { get; set; }


        /// <summary>
        /// Joins the transaction, document and file ids with dashes, so T1, D2 and F3 give
        /// "T1-D2-F3.pdf". string.Format turns null parts into empty text, so all-null ids give
        /// "--.pdf".
        /// </summary>
        public string LogicalFileName
        {
            get { return string.Format("{0}-{1}-{2}.pdf", TransactionId, DocumentId, FileId); }
        }

        /// <summary>
        /// Original XML name: TranId
        /// </summary>
        [XmlElement("TranId")]
        public string TransactionId { get; set; }

        /// <summary>
        /// PartString counts a parent's files whose Status is exactly "CURRENT".
        /// </summary>
        public string Status { get; set; }

        /// <summary>
        /// Original XML name: SrtMtd
        /// </summary>
        [XmlElement("SrtMtd")]
        public DocumentFileSortMethod SortMethod { get; set; }

        /// <summary>
        /// Original XML name: EfDt
        /// </summary>
        [XmlElement("EfDt")]
        public DateTime? EffectiveDate { get; set; }

        public string TempFileName { get; set; }
        /// <summary>
        /// Returns FileId when it is non-empty and TempFileName otherwise. Equals relies on this,
        /// so files without a FileId can still be compared by their temporary name.
        /// </summary>
        public string FileIdOrTempFileName
        {
            get
            {
                if (!String.IsNullOrEmpty(FileId))
                {
                    return FileId;
                }

                return TempFileName;
            }
        }

        #endregion

        #region Mutators

        /// <summary>
        /// Each With* mutator sets one property and returns this for chaining.
        /// </summary>
        public SubmissionFile WithSubmissionID(string submissionID)
        {
            SubmissionId = submissionID;
            return this;
        }

        public SubmissionFile WithFilePath(string filePath)
        {
            FilePath = filePath;
            return this;
        }

        public SubmissionFile WithFileSize(int fileSize)
        {
            FileSize = fileSize;
            return this;
        }

        public SubmissionFile WithFileOrder(int fileOrder)
        {
            FileOrder = fileOrder;
            return this;
        }

        public SubmissionFile WithFileType(string fileType)
        {
            FileType = fileType;
            return this;
        }

        public SubmissionFile WithUpdateUser(string updateUser)
        {
            UpdateUser = updateUser;
            return this;
        }

        public SubmissionFile WithSourcePath(string sourcePath)
        {
            SourcePath = sourcePath;
            return this;
        }

        public SubmissionFile WithSourceFile(string sourceFile)
        {
            SourceFile = sourceFile;
            return this;
        }

        public SubmissionFile WithDocumentID(string documentId)
        {
            DocumentId = documentId;
            return this;
        }

        /// <summary>
        /// Writes the backing field directly, so the name only shows through FileName while FileId
        /// is empty.
        /// </summary>
        public SubmissionFile WithFileName(string fileName)
        {
            _fileName = fileName;
            return this;
        }

        public SubmissionFile WithFullSizeExists(bool fullSizeExists)
        {
            FullSizeExists = fullSizeExists;
            return this;
        }

        public SubmissionFile WithTransactionId(string transactionId)
        {
            TransactionId = transactionId;
            return this;
        }

        public SubmissionFile WithReceiveDateFromIssuer(DateTime? receiveDateFromIssuer)
        {
            ReceiveDateFromIssuer = receiveDateFromIssuer;
            return this;
        }

        public SubmissionFile WithStatus(string status)
        {
            Status = status;
            return this;
        }
        public SubmissionFile WithUserDefinedDescription(string name)
        {
            UserDefinedDescription = name;
            return this;
        }

        public SubmissionFile WithPostingDateTimeToChange(bool postingDateTimeToChange)
        {
            PostingDateTimeToChange = postingDateTimeToChange;
            return this;
        }
        public SubmissionFile WithFileId(string fileId)
        {
            FileId = fileId;
            return this;
        }

        public SubmissionFile WithTempFileName(string tempfileName)
        {
            TempFileName = tempfileName;
            return this;
        }


        #endregion

        #region Interface Implementation

        #region IDocumentFileManager Members

        /// <summary>
        /// Always returns null and discards any assigned value. XmlIgnore keeps it out of XML.
        /// </summary>
        [XmlIgnore]
        public System.Collections.Generic.List<IDocumentFileManager> ChildDocuments
        {
            get
            {
                return null;
            }
            set
            {

            }
        }

        /// <summary>
        /// Original XML name: DspOrd
        /// </summary>
        [XmlElement("DspOrd")]
        public int? DisplayOrder
        {
            // Mirrors FileOrder, so it never reads as null, and setting null stores 0.
            get
            {
                return FileOrder;
            }
            set
            {
                FileOrder = value.HasValue ? value.Value : 0;
            }
        }

        [XmlIgnore]
        public IDocumentFileManager Parent { get; set; }

        /// <summary>
        /// Reads Parent.Id directly, so Parent must be set before this property is read.
        /// </summary>
        public string ParentDocumentId
        {
            get
            {
                return Parent.Id;
            }
        }

        public string Id
        {
            get
            {
                return this.FileId;
            }
        }

        /// <summary>
        /// Original XML name: DocId
        /// </summary>
        [XmlElement("DocId")]
        public string DocumentId { get; set; }

        /// <summary>
        /// Original XML name: PstDt
        /// </summary>
        [XmlElement("PstDt")]
        public DateTime? PostingDate
        {
            get
            {
                // Copies the parent's date on first read and caches it, and Parent must be a
                // Document or the cast throws InvalidCastException. If the parent's date is null
                // too, nothing is cached and the next read tries again. Once a value is cached,
                // later changes to the parent's date are not seen.
                if (!_postingDate.HasValue && Parent != null)
                {
                    _postingDate = ((Document)Parent).PostingDate;
                }
                return _postingDate;
            }
            set
            {
                _postingDate = value;
            }
        }

        /// <summary>
        /// Formats PostingDate, falling back to the parent's date as it does. Output looks like
        /// "posted 03/05/2024", and the separator follows the current culture.
        /// </summary>
        public string FormattedPostingDate
        {
            get
            {
                return PostingDate == null ? String.Empty : string.Format("{0} {1}", "posted", PostingDate.Value.ToString("MM/dd/yyyy"));
            }
        }
        /// <summary>
        /// Uses the same date as FormattedReceivedOnDate under a different label, giving the label
        /// followed by the date in MM/dd/yyyy form. It returns an empty string when there is no
        /// date.
        /// </summary>
        public string FormattedReceivedFromIssuerDate
        {
            get
            {
                return ReceiveDateFromIssuer == null ? String.Empty : string.Format("{0} {1}", "Received From Issuer", ReceiveDateFromIssuer.Value.ToString("MM/dd/yyyy"));
            }
        }
        public string FormattedReceivedOnDate
        {
            get
            {
                return ReceiveDateFromIssuer == null ? String.Empty : string.Format("{0} {1}", "Received on", ReceiveDateFromIssuer.Value.ToString("MM/dd/yyyy"));
            }
        }

        public string PartString
        {
            get
            {
                // Parent must be a Document, or the cast throws.
                Document doc = (Document)Parent;
                var fileCount = doc.SubmissionFiles.FindAll(file => file.Status == "CURRENT");

                // With one current file or none, no label is produced and the result is empty. The
                // result is also empty when this file is not among the current ones.
                if (fileCount.Count > 1)
                {
                    for (int i = 0; i < fileCount.Count; i++)
                    {
                        // The == operator is reference equality here, since the class does not
                        // overload it, so the label comes from this instance's position. For
                        // example, the second of three current files gives " Document2".
                        if (fileCount[i] == this)
                        {
                            return string.Format(" Document{0}", i + 1);

                        }
                    }
                }

                return string.Empty;
            }
        }

        public int? Uid { get; set; }

        /// <summary>
        /// True when there is no FileId yet but a Uid has been assigned. It never returns null
        /// despite the nullable type.
        /// </summary>
        public bool? IsNew
        {
            get
            {
                return string.IsNullOrEmpty(this.Id) && Uid.HasValue;
            }
        }
        /// <summary>
        /// Original XML name: UsrDefDesc
        /// </summary>
        [XmlElement("UsrDefDesc")]
        public string UserDefinedDescription { get; set; }

        [XmlElement("RecDtIssuer")]
        public DateTime? ReceiveDateFromIssuer { get; set; }

        public int? OriginalDisplayOrder { get; set; }

        /// <summary>
        /// Derives from FileName, so with FileId "123" this is "123", ThumbnailImageName becomes
        /// "123_T.gif" and FullImageName becomes "123_F.gif".
        /// </summary>
        [XmlIgnore]
        private string FileNameWithoutExtension
        {
            get
            {
                return Path.GetFileNameWithoutExtension(this.FileName);
            }
        }

        [XmlIgnore]
        public string ThumbnailImageName
        {
            get
            {
                return string.Format("{0}{1}.gif", FileNameWithoutExtension, "_T");
            }
        }

        [XmlIgnore]
        public string FullImageName
        {
            get
            {
                return string.Format("{0}{1}.gif", FileNameWithoutExtension, "_F");
            }
        }

        [XmlIgnore]
        public bool IsIssuerSubmitted { get; set; }

        /// <summary>
        /// Original XML name: OrgPstDt
        /// </summary>
        [XmlElement("OrgPstDt")]
        public DateTime? OriginalPostingDate { get; set; }

        [XmlIgnore]
        public string DisplayName { get; set; }

        [XmlIgnore]
        public string Url { get; set; }

        [XmlIgnore]
        public bool IsModified { get; set; }

        #endregion

        #endregion

        /// <summary>
        /// Writes the cached field directly, so later reads of PostingDate skip the parent
        /// fallback.
        /// </summary>
        public SubmissionFile WithPostingDate(DateTime dateTime)
        {
            _postingDate = dateTime;
            return this;
        }

        public SubmissionFile WithReceivedFromIssuerDate(DateTime dateTime)
        {
            ReceiveDateFromIssuer = dateTime;
            return this;
        }

        #region IEquatable<SubmissionFile> Members

        /// <summary>
        /// Two files with neither a FileId nor a TempFileName compare equal, since
        /// Object.Equals(null, null) is true.
        /// </summary>
        public bool Equals(SubmissionFile submissionFile)
        {
            if (submissionFile == null)
            {
                return false;
            }

            return Object.Equals(this.FileIdOrTempFileName, submissionFile.FileIdOrTempFileName);
        }

        #endregion

        /// <summary>
        /// The same reference returns true at once. Otherwise the as-cast turns a
        /// non-SubmissionFile argument into null, which the typed Equals rejects.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (Object.ReferenceEquals(this, obj)) return true;

            return this.Equals(obj as SubmissionFile);
        }

        /// <summary>
        /// Hashes FileId alone and returns 0 when it is null.
        /// </summary>
        public override int GetHashCode()
        {
            return FileId != null ? FileId.GetHashCode() : 0;
        }
    }

}
