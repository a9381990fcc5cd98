using System.Collections.Generic;
using NorroRen.BusinessModel.Model;

namespace NorroRen.Business.Domain
{
    public interface IContinuingDisclosureSubmitterSecurityMapper {
        /// <summary>
        ///     Transform a CD submission to a list of submitter securities, split by cusip. Each cusip will have its own submitter
        ///     security.
        ///     The continuing disclosure submission object actually contains a list of security attributes. Each attribute
        ///     specifies a cusip.
        /// </summary>
        List<SubmitterSecurity> GetUniqueSecuritiesFromContinuingDisclosureSubmission(
            ContinuingDisclosureSubmission submission);
    }
}
