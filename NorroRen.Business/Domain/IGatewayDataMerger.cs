using System;
using System.Collections.Generic;

namespace NorroRen.Business.Domain
{
    /// <summary>
    /// Fills in gateway organisation data on lists of rows keyed by their torroto id.
    /// </summary>
    public interface IGatewayDataMerger
    {
        string GetOrganizationName(string torrotoId);

        /// <summary>
        /// Reads each row's id through getTorrotoId and writes the name back through setOrgName,
        /// changing the rows in place.
        /// </summary>
        void MergeOrganizationName<T>(List<T> data, Func<T, string> getTorrotoId, Action<T, string> setOrgName);

        bool GetConfirmationStatus(string torrotoId);

        /// <summary>
        /// Same pattern as MergeOrganizationName, but it writes back a confirmation flag instead of
        /// a name.
        /// </summary>
        void MergeConfirmationStatus<T>(List<T> data, Func<T, string> getTorrotoId, Action<T, bool> setOrgConfirmationStatus);
    }
}
