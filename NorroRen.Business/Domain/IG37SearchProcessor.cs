/*
 * Searches G37 data: the latest N submissions, searches of submissions or dealers by a
 * G37SearchModel, and an iterative dealer lookup by partial name.
 */
using NorroRen.BusinessModel.Model.G37;
using System.Collections.Generic;

namespace NorroRen.Business.Domain
{
    public interface IG37SearchProcessor
    {
        List<G37ResultModel> GetLatestSubmissions(int noOfRecords);

        List<G37ResultModel> Search(G37SearchModel model);

        List<G37IterativeSearchResult> IterativeDealerSearch(string partialName);

        List<G37ResultModel> SearchDealers(G37SearchModel model);

    }
}
