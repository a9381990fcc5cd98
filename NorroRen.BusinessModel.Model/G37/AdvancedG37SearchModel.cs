/*
 * Advanced search form that counts as valid once any one criterion differs from its default: a
 * selected or typed dealer, a FormType1 choice, either received date bound, or a user-picked
 * reporting period.
 */
using System;

namespace NorroRen.BusinessModel.Model.G37
{
    [Serializable]
    public class AdvancedG37SearchModel : G37SearchModel
    {
        public override bool Valid
        {
            get
            {
                return !( SelectedDealerTorrotoId == NoDealerSelectedSearchCriteria
                    && String.IsNullOrEmpty(EnteredDealerTorrotoId)
                    && ! IsUserSelectedFormType 
                    && ReceivedStart == null 
                    && (ReceivedEnd == null )
                    && ! (ReportingPeriodStart.IsUserSelected)
                    && ! (ReportingPeriodEnd.IsUserSelected));
            }
        }

        /// <summary>
        /// True only when FormType1 is non-empty and is not the -1 sentinel that the base
        /// constructor assigns.
        /// </summary>
        protected bool IsUserSelectedFormType
        {
            get { return !String.IsNullOrEmpty(FormType1) && ! ( FormType1.Equals(NoFormTypeSelected));}
        }
    }
}
