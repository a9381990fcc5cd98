// Stand-in for the outside SecurityMaster.Contracts library (namespace .WebApi): signs a request
// model and posts JSON requests to the security master's web API.
using System;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using SecurityMaster.Contracts.CsmCommon;

namespace SecurityMaster.Contracts.WebApi
{
    public interface ISignatureService
    {
        void Sign(LTRatingRequestModel model);
    }

    /// <summary>
    /// Signs with a key derived from the certificate serial number (the stand-in has no
    /// certificate store): an HMAC-SHA256 of the model's serial number, in Base64.
    /// </summary>
    public class SignatureService : ISignatureService
    {
        private readonly string _certSerialNum;

        public SignatureService(string certSerialNum)
        {
            _certSerialNum = certSerialNum;
        }

        public void Sign(LTRatingRequestModel model)
        {
            using (var hmac = new HMACSHA256(Encoding.UTF8.GetBytes(_certSerialNum ?? string.Empty)))
            {
                model.Signature = Convert.ToBase64String(hmac.ComputeHash(Encoding.UTF8.GetBytes(model.CertificateSerialNumber ?? string.Empty)));
            }
        }
    }

    public interface IWebClientWrapper
    {
        string GetResponseAsString(string jsonRequest);
    }

    /// <summary>
    /// Posts the JSON request to the URL it was made with and returns the response body.
    /// </summary>
    public class WebClientWrapper : IWebClientWrapper
    {
        private readonly string _url;

        public WebClientWrapper(string url)
        {
            _url = url;
        }

        public string GetResponseAsString(string jsonRequest)
        {
            using (var client = new WebClient())
            {
                client.Encoding = Encoding.UTF8;
                client.Headers[HttpRequestHeader.ContentType] = "application/json";
                return client.UploadString(_url, "POST", jsonRequest);
            }
        }
    }
}
