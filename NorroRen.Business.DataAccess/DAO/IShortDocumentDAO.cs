using System.Collections.Generic;
using NorroRen.BusinessModel.Model;

namespace NorroRen.Business.DataAccess.DAO
{
    /// <summary>
    /// Contract for short document lookups.
    /// </summary>
    public interface IShortDocumentDAO
    {
      /// <summary>
      /// Returns the portal model Document, not the Emma.Contracts type.
      /// </summary>
      List<NorroRen.BusinessModel.Model.Document> GetDocumentsByTransactionId(string transactionId);
      List<NorroRen.BusinessModel.Model.Document> GetShortDocumentsByCusip9(string cusip9, string instrumentType);
    }
}
