/*
 * Fetches long-term ratings per security from a remote JSON endpoint. The request model is stamped
 * with the certificate serial number, signed by ISignatureService, serialized with Json.NET and
 * sent through IWebClientWrapper; each response item is then copied into an LTRatingResult. A
 * failure at any step is logged and swallowed, so callers always get a list back, possibly an
 * empty one.
 */
using System;
using System.Collections.Generic;
using NorroRen.Business.Utility;
using Newtonsoft.Json;
using SecurityMaster.Contracts;
using SecurityMaster.Contracts.CsmCommon;
using SecurityMaster.Contracts.WebApi;

namespace NorroRen.Business.DataAccess.WS
{
    [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    public class CsmCommonWs : ICsmCommonWS
    {
        private readonly ISignatureService _signatureService;
        private readonly IWebClientWrapper _webClient;

        /// <summary>
        /// Convenience constructor that builds the real signing and web-client objects. Only this
        /// path sets CertSerialNum; the injected constructor leaves it null until the property is
        /// assigned.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
        public CsmCommonWs(string certSerialNum, string url) : this(new SignatureService(certSerialNum), new WebClientWrapper(url))
        {
            CertSerialNum = certSerialNum;
        }

        public CsmCommonWs(ISignatureService signatureService, IWebClientWrapper webClient)
        {
            _signatureService = signatureService;
            _webClient = webClient;
        }

        public string CertSerialNum { get; set; }

        public List<LTRatingResult> GetLtRatings(LTRatingRequestModel ltRatingRequestModel)
        {
            var results = new List<LTRatingResult>();

            try
            {
                // Writes into the caller's request object before signing, so the signed model
                // already includes the serial number.
                ltRatingRequestModel.CertificateSerialNumber = CertSerialNum;
                _signatureService.Sign(ltRatingRequestModel);

                var responseString = _webClient.GetResponseAsString(JsonConvert.SerializeObject(ltRatingRequestModel));

                LtRatingResponse response = JsonConvert.DeserializeObject<LtRatingResponse>(responseString);

                // A response with no Results list throws here and lands in the catch, which yields
                // an empty list.
                response.Results.ForEach(m =>
                {
                    results.Add(new LTRatingResult
                        {
                            SecurityId = m.SecurityId,
                            SnpLtRating = m.SnpLtRating,
                            MoodyLtRating = m.MoodyLtRating,
                            KbrsLtRating = m.KbrsLtRating,
                            FitchLtRating = m.FitchLtRating
                        }
                    );
                });
            }
            catch (Exception e)
            {
                new EmmaLoggers().Exception.Error(e);
            }

            return results;
        }

    }

    [Serializable]
    public class LTRatingResult
    {
        public string SecurityId { get; set; }
        public string SnpLtRating { get; set; }
        public string MoodyLtRating { get; set; }
        public string KbrsLtRating { get; set; }
        public string FitchLtRating { get; set; }
    }
}
