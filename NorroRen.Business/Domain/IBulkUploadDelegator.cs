/*
 * Declares a bulk search over a search string with an optional record cutoff, plus properties for
 * errors keyed by string, validated CUSIP-9 and CUSIP-6 lists, matched securities, issuers, and
 * whether the record limit was exceeded.
 */
using System.Collections.Generic;
using NorroRen.BusinessModel.Model;

namespace NorroRen.Business.Domain
{
    public interface IBulkUploadDelegator {        
        void ProcessSearchString(string searchString, bool allowCusip6, int stopProcessingAtRecord = 0);

        Dictionary<string, string> ErrorDictionary { get; }

        List<string> ValidatedCUSIP9s { get; }

        List<string> ValidatedCUSIP6s { get; }

        List<SubmitterSecurity> SubmitterSecurities { get; }

        List<IssuerWithSecurities> IssuerWithSecuritiesList { get; }

        bool MaximumRecordsExceeded { get; }

    }
}
