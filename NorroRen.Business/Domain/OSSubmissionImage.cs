namespace NorroRen.Business.Domain
{
    /// <summary>
    /// Resolves the preview image files for an official statement document, the same way as for a
    /// pre-sale document.
    /// </summary>
    public class OSSubmissionImage : PreSaleSubmissionImage
    {
        public OSSubmissionImage(string documentId, string transactionId)
            : base(documentId, transactionId)
        {
        }
    }
}
