/*
 * Declares one read of ImportantDocuments for a CUSIP, the same signature IDocumentBuilder
 * declares.
 */
using NorroRen.Business.DataAccess.DTO;

namespace NorroRen.Business.DataAccess.DAO
{
    public interface ISecurityDocumentDAO
    {
        ImportantDocuments GetAllDocumentsByCusip(string cusip);
    }
}
