/*
 * Serializable G37 search result row: document and submission ids, dealer, received date, integer
 * year and quarter, form type, and the file id, name and path.
 */
using System;

namespace NorroRen.BusinessModel.Model.G37
{
    [Serializable]
    public class G37ResultModel
    {
        public string DocumentId { get; set; }
        public string MSRBID { get; set; }
        public string Dealer { get; set; }
        public DateTime? DateReceived { get; set; }
        public int Year { get; set; }
        public int Quarter { get; set; }
        public string FormType { get; set; }
        public string TransactionID { get; set; }
        public string SubmissionID { get; set; }
        public string FileID { get; set; }
        public string FileName { get; set; }
        public string FilePath { get; set; }
    }
}
