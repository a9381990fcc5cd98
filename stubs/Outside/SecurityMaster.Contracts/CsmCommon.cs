// Stand-in for the outside SecurityMaster.Contracts library (namespace .CsmCommon): the request and
// response of the security master's signed long-term-ratings web API.
using System.Collections.Generic;

namespace SecurityMaster.Contracts.CsmCommon
{
    public class LTRatingRequestModel
    {
        public string CertificateSerialNumber { get; set; }

        /// <summary>
        /// Set by ISignatureService.Sign.
        /// </summary>
        public string Signature { get; set; }
    }

    public class LtRatingResponse
    {
        public List<LtRatingResponseItem> Results { get; set; }
    }

    public class LtRatingResponseItem
    {
        public string SecurityId { get; set; }
        public string SnpLtRating { get; set; }
        public string MoodyLtRating { get; set; }
        public string KbrsLtRating { get; set; }
        public string FitchLtRating { get; set; }
    }
}
