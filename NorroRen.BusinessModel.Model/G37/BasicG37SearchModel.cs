/*
 * Basic search form that is valid only when the selected dealer is non-empty and is not the -1
 * sentinel.
 */
using System;

namespace NorroRen.BusinessModel.Model.G37
{
    [Serializable]
    public class BasicG37SearchModel : G37SearchModel
    {
        public override bool Valid
        {
            get 
            { 
                return SelectedDealerTorrotoId != NoDealerSelectedSearchCriteria 
                    && !String.IsNullOrEmpty(SelectedDealerTorrotoId);

            }
        }
    }
}
