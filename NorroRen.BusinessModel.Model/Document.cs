using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Newtonsoft.Json;

namespace NorroRen.BusinessModel.Model
{
	/// <summary>
	/// <para> Represent a draft document.</para>
	/// </summary>
	/// <revision>
	///		<para>
	///			Revision Def.    Date           Reason
	///			T2.1.0           8/17/2011      Create Object
	///		</para>
	/// </revision>
	[Serializable]
	public class Document : IDocumentFileManager, IComparable, IDocument
	{
		/// <summary>
		/// Every list starts empty so the Contains and Add calls and the foreach loops below can
		/// run on a new document without null checks. Published is the default and the posting date
		/// is not marked as changed.
		/// </summary>
		public Document()
		{
			PostingDateTimeToChange = false;
			IsPublished = true;
			RefundingIssues = new List<Issue>();
			Cusip9OfContinuingDisclosureSecurities = new List<string>();
			NewCUSIP9OfUnrefundedSecurities = new List<string>();
			NewCUSIP9OfRefundedSecurities = new List<string>();
			OriginalCUSIP9OfRefundingSecurities = new List<string>();
			OriginalCUSIP9OfRefundedSecurities = new List<string>();
			ChildDocuments = new List<IDocumentFileManager>();
			SubmissionFiles = new List<SubmissionFile>();
		}

		/// <summary>
		/// Returns a fresh instance on every read, so each use starts a separate fluent chain of
		/// With calls.
		/// </summary>
		public static Document New
		{
			get { return new Document(); }
		}

		/// <summary>
		/// document id.
		/// </summary>
		[XmlElement(ElementName = "DocId")]
		public string DocumentId { get; set; }

		public string DocType { get; set; }

		/// <summary>
		/// document number.
		/// </summary>
		public string DocNum { get; set; }

		public Document WithDocType(string docType)
		{
			DocType = docType;
			return this;
		}

		public Document WithSubmissionStatus(string submissionStatus)
		{
			SubmissionStatus = submissionStatus;
			return this;
		}

		public Document WithSubmissionId(string submissionId)
		{
			SubmissionId = submissionId;
			return this;
		}

		public Document WithPostingDate(DateTime? enterDate)
		{
			EnterDate = enterDate;
			return this;
		}

		public Document WithPostingDateToChange(bool postingDateToChange)
		{
			PostingDateTimeToChange = postingDateToChange;
			return this;
		}

		public Document WithTransactionId(string transactionId) 
		{
			TransactionId = transactionId;
			return this;
		}

		public Document WithDateOfAdvanceRefundingDocument(DateTime dateOfAdvanceRefundingDocument) 
		{
			DateOfAdvanceRefundingDocument = dateOfAdvanceRefundingDocument;
			return this;
		}

		public Document WithUserDescription(string description) 
		{
			UserDefinedDescription = description;
			return this;
		}

		public Document WithStatus(string status)
		{
			Status = status;
			return this;
		}

		/// <summary>
		/// user defined description.
		/// </summary>
		[XmlElement(ElementName = "UsrDefDesc")]
		public string UserDefinedDescription { get; set; }

		/// <summary>
		/// received date for the draft.
		/// </summary>
		[XmlElement(ElementName = "RecDt")]
		public DateTime? ReceiveDate { get; set; }

		/// <summary>
		/// All files for this document.
		/// </summary>
		[XmlElement(ElementName = "SubFiles")]
		public List<SubmissionFile> SubmissionFiles { get; set; }

		/// <summary>
		/// entered date for the document.
		/// </summary>
		[XmlElement(ElementName = "EntDt")]
		public DateTime? EnterDate { get; set; }

		/// <summary>
		/// submission document status.
		/// </summary>
		public string Status { get; set; }

		/// <summary>
		/// submission id for the draft.
		/// </summary>
		[XmlElement(ElementName = "SubId")]
		public string SubmissionId { get; set; }

		/// <summary>
		/// submission status for the draft.
		/// </summary>
		[XmlElement(ElementName = "SubSt")]
		public string SubmissionStatus { get; set; }

		/// <summary>
		/// document id for the submission file for this draft.
		/// parent document id equals to the document id.
		/// </summary>
		[XmlElement(ElementName = "PrtDocId")]
		public string ParentDocumentId { get; set; }

		/// <summary>
		/// Documents that have document type = "ASS" (supporting)
		/// </summary>
		[JsonIgnore]
		[XmlIgnore]
		public List<IDocumentFileManager> ChildDocuments { get; set; }

		/// <summary>
		/// the display order of this document.
		/// </summary>
		[XmlElement(ElementName = "DispOrd")]
		public int? DisplayOrder
		{
			// The getter turns a null into 0, so a reader never sees null even though the property
			// is nullable and null can be assigned.
			get
			{
				return _displayOrder.GetValueOrDefault();
			}
			set { _displayOrder = value; }
		}

		/// <summary>
		/// HttpSession or Database will be assigned a unique Transaction Id for each submission.
		/// It's fetched in advance (from session on new submission, from db on update), so
		/// we will us that instead of getting a new one from the database on submission 
		/// (i.e. not waiting until that's available through a stored procedure.
		/// Will be set upon creation of document to have the same Unique ID as the contract
		/// record; and will be used (will pass to the stored procedure that will create the document).
		/// </summary>
		[XmlElement(ElementName = "TranId")]
		public string TransactionId { get; set; }

		/// <summary>
		/// Date of the Advance Refunding Document
		/// </summary>
		[XmlElement(ElementName = "DtARD")]
		public DateTime? DateOfAdvanceRefundingDocument { get; set; }
		 
		/// <summary>
		/// List of Original CUSIP 9 of the Refunded Securities.
		/// </summary>
		[XmlElement(ElementName = "OrgCus9RefundedSec")]
		public List<string> OriginalCUSIP9OfRefundedSecurities { get; set; }

		/// <summary>
		/// List of Original CUSIP 9 of the Refunding Securities.
		/// </summary>
		[XmlElement(ElementName = "OrgCus9RefundingSec")]
		public List<string> OriginalCUSIP9OfRefundingSecurities { get; set; }
		 
		/// <summary>
		/// List of New Cusips of this Document.
		/// </summary>
		[XmlElement(ElementName = "NewCus9RefundedSec")]
		public List<string> NewCUSIP9OfRefundedSecurities { get; set; }

		/// <summary>
		/// List of Unrefunded Cusips of this Document.
		/// </summary>
		[XmlElement(ElementName = "NewCus9UnRefundedSec")]
		public List<string> NewCUSIP9OfUnrefundedSecurities { get; set; }

		/// <summary>
		/// List of CUSIP 9 of Continuing Disclosure Securities
		/// </summary>
		[XmlElement(ElementName = "Cus9CDSec")]
		public List<string> Cusip9OfContinuingDisclosureSecurities { get; set; }

		/// <summary>
		/// List of Refunding Issues that are selected for a Document
		/// </summary>
		[XmlElement(ElementName = "RefIssues")]
		public List<Issue> RefundingIssues { get; set; }

		/// <summary>
		/// Whether the document is published. Default True.
		/// </summary>
		[XmlElement(ElementName = "IsPbl")]
		public Boolean IsPublished { get; set; }

		/// <summary>
		/// enum to specify the sorting method of the Submission Files
		/// this is used when the IComparable interface is called.
		/// </summary>
		[XmlElement(ElementName = "SrtMtd")]
		public DocumentFileSortMethod SortMethod { get; set; }

		/// <summary>
		/// when the document is created need to account if the posting date was chaned
		/// </summary>
		[XmlElement(ElementName = "PostDTChng")]
		public bool PostingDateTimeToChange { get; set; }

		[JsonIgnore]
		[XmlIgnore]
		public string ContinuingDisclosureType { get; set; }

		/// <summary>
		/// Disclosure Types as configured in IssueContinuingDisclosureView.
		/// At the time this property was added to the document class, this 
		/// could only be populated for documents used in Search Results. This
		/// should not be populated for documents used in Submissions.
		/// </summary>
		[XmlIgnore]
		[JsonIgnore]
		public string DisclosureSubTypesList { get; set; }

		/// <summary>
		/// document posting date;
		/// </summary>
		public DateTime? PostingDate
		{
			// Only the CURRENT and NOTCURRENT statuses expose the entered date. Any other
			// non-empty status gives null, and a null or empty status falls back to the entered
			// date. The check is case-sensitive, so "current" gives null.
			get
			{
				if (!string.IsNullOrEmpty(Status))
				{
					if (Status.Equals("CURRENT") || Status.Equals("NOTCURRENT"))
					{
						return EnterDate;
					}
					else
					{
						return null;
					}
				}
				else
				{
					return EnterDate;
				}
			}
		}

		#region IDocumentFileManager members
		/// <summary>
		/// Adds a unique file only if is not already in the File List
		/// </summary>
		/// <param name="file">File to added</param>
		/// <param name="assignFileOrder">determines whether the order of the file should be calculated.
		/// When editing a document the file order may already be set, but the files will be assigned 0 
		/// file order by default, and will need to be populated.</param>
		public void AddUniqueSubmissionFile(SubmissionFile file, bool assignFileOrder = false)
		{
			// Contains uses SubmissionFile equality, which is reference equality unless
			// SubmissionFile overrides Equals. A second copy with the same data could still be
			// added.
			if (!SubmissionFiles.Contains(file))
				AddSubmissionFile(file, assignFileOrder);
		}

		/// <summary>
		/// Adds a new file to a document.
		/// </summary>
		/// <param name="file">File to add to this document.</param>
		/// <param name="assignFileOrder">determines whether the order of the file should be calculated.
		/// When editing a document the file order may already be set, but the files will be assigned 0 
		/// file order by default, and will need to be populated.</param>
		public void AddSubmissionFile(SubmissionFile file, bool assignFileOrder = false)
		{
			//Set the parent to this document
			file.Parent = this;

			// The order is Count + 1 taken before the Add, so the first file gets 1 and the fourth
			// gets 4. The else branch gives the same 1 the formula would give for an empty list.
			// Gaps or duplicates from earlier orders are not renumbered.
			if (assignFileOrder)
			{
				if (SubmissionFiles.Count > 0)
					file.FileOrder = SubmissionFiles.Count + 1;
				else
					file.FileOrder = 1;
			}

			SubmissionFiles.Add(file);
		}
		#endregion

		#region IDocumentFileManager member
		/// <summary>
		///     Id of the edit which will be set by the editing engine
		/// </summary>
		[XmlIgnore]
		[JsonIgnore]
		public int? Uid { get; set; }

		[XmlIgnore]
		[JsonIgnore]
		public bool? IsNew { get; set; }

		/// <summary>
		///  Given by the TORROTO.
		/// </summary>
		public string Id { get { return DocumentId; } }

		/// <summary>
		/// The parent document if you are a submision file.
		/// The owner (Document or SubmissionFile) of the Child Document of this document.
		/// </summary>
		[XmlIgnore]
		[JsonIgnore]
		public IDocumentFileManager Parent { get; set; }
		#endregion

		//Backing fields for the display order properties
		protected int? _displayOrder;
		protected int? _originalDisplayOrder;

		/// <summary>
		/// when a document/submissionFile is first loaded from the database, and when a document
		/// is reordered with drag/drop, the display order value is stored so that if the order gets
		/// changed, the original value can still be referenced. Deleted files will also have the original display order value.
		/// </summary>
		public int? OriginalDisplayOrder
		{
			// A null original order is reported as 0, the same way DisplayOrder treats its null.
			get { return _originalDisplayOrder.GetValueOrDefault(); }
			set { _originalDisplayOrder = value; }
		}

		/// <summary>
		/// The type of submission for this document
		/// </summary>
		[JsonIgnore]
		[XmlIgnore]
		public string SubmissionType { get; set; }

		#region IComparable Members
		/// <summary>
		/// Overrides the default IComparable interface. Using a new Comparer object,
		/// sorts the object according to the Display Order.
		/// </summary>
		/// <param name="obj">Object being compared to during the Sort operation</param>
		/// <returns></returns>
		public int CompareTo(object obj)
		{
			// Only the two display-order methods compare. Any other sort method returns 0, so all
			// documents count as equal and a sort keeps no defined order. A non-Document argument
			// is passed to the comparer as null.
			if((SortMethod == DocumentFileSortMethod.DisplayOrderDesc) ||
				(SortMethod == DocumentFileSortMethod.DisplayOrderAsc))
			{
				DocumentFileDisplayOrderComparer<Document> comparer = new DocumentFileDisplayOrderComparer<Document>();
				return comparer.Compare(this, obj as Document);
			}

			return 0;
		}
		#endregion

		public bool ContainsRefundingIssue(Issue issue)
		{
			// The match is on IssueId alone, so two Issue objects with the same id count as the
			// same issue. A null issue argument throws.
			foreach (Issue i in this.RefundingIssues)
			{
				if (issue.IssueId == i.IssueId)
					return true;
			}

			return false;
		}

		/// <summary>
		/// Check the refunding issue id whether is already exist in the refunding list .
		/// </summary>
		/// <param name="issueId">refunding issue id.</param>
		/// <returns>true if exist; false otherwise.</returns>
        public bool IsRefundingIssueAssociated(string issueId)
        {
            foreach (Issue iss in this.RefundingIssues)
            {
                // Equals is called on the stored id, so an issue in the list with a null IssueId
                // throws. A null argument simply does not match.
                if (iss.IssueId.Equals(issueId))
                    return true;
            }

            return false;
        }

		/// <summary>
		/// Check the the cusip 9 whether is already exist in the refunded cusip list .
		/// </summary>
		/// <param name="cusip9">refunded issue cusip 9.</param>
		/// <returns>true if exist; false otherwise.</returns>
		public bool IsRefundedCusipAssociated(string cusip9)
		{
			// The match is exact and case-sensitive. A null entry in the list throws.
			foreach (string c in this.OriginalCUSIP9OfRefundedSecurities)
				{
				if (c.Equals(cusip9))
					return true;
				}

			return false;
		}

		/// <summary>
		/// Check the new cusip 9 in the refunded cusip list.
		/// </summary>
		/// <param name="cusip9">cusip 9.</param>
		/// <returns>true if exist; false otherwise.</returns>
		public bool IsNewCUSIP9OfRefundedSecuritiesAssociated(string cusip9)
		{
			foreach (string c in this.NewCUSIP9OfRefundedSecurities)
				{
				if (c.Equals(cusip9))
					return true;
				}

			return false;
		}

		/// <summary>
		/// Check the new cusip 9 in the unrefunded cusip list.
		/// </summary>
		/// <param name="cusip9">cusip 9.</param>
		/// <returns>true if exist; false otherwise.</returns>
		public bool IsNewCUSIP9OfUnrefundedSecuritiesAssociated(string cusip9)
		{
            foreach (string c in this.NewCUSIP9OfUnrefundedSecurities)
                {
				if (c.Equals(cusip9))
					return true;
				}

			return false;
		}

	}
}
