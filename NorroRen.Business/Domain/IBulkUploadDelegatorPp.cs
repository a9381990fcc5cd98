/*
 * Declares bulk search processing that can exclude matured or completely called securities.
 */
namespace NorroRen.Business.Domain
{
    public interface IBulkUploadDelegatorPp
    {
        void ProcessSearchString(string searchString, bool allowCusip6, bool excludeMatured, bool excludeCompletelyCalled,
            int stopProcessingAtRecord = 0);
    }
}
