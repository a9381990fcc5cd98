// Stand-in for the security master's signed long-term-ratings web API, the server CsmCommonWs posts
// to (not WCF): a plain HTTP endpoint on 127.0.0.1 (HttpListener) that checks each request's signature
// against the certificate serial number it was given, answers the ratings the caller put in, and keeps
// the requests it received.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using Newtonsoft.Json;
using SecurityMaster.Contracts.CsmCommon;
using SecurityMaster.Contracts.WebApi;

namespace StandIns.Services
{
    public sealed class LtRatingsEndpoint : IDisposable
    {
        public const string DefaultUrl = "http://127.0.0.1:18012/csm/ltratings/";

        private readonly string _certSerialNumber;
        private readonly HttpListener _listener = new HttpListener();
        private readonly List<LTRatingRequestModel> _received = new List<LTRatingRequestModel>();

        public LtRatingsEndpoint(string certSerialNumber, string url = DefaultUrl)
        {
            _certSerialNumber = certSerialNumber;
            Url = url;
            _listener.Prefixes.Add(url);
            _listener.Start();
            _listener.BeginGetContext(Serve, null);
        }

        public string Url { get; private set; }

        /// <summary>The ratings every correctly signed request is answered with.</summary>
        public List<LtRatingResponseItem> Ratings { get; } = new List<LtRatingResponseItem>();

        public IList<LTRatingRequestModel> Received
        {
            get { lock (_received) { return _received.ToList(); } }
        }

        public void Dispose()
        {
            _listener.Close();
        }

        private void Serve(IAsyncResult result)
        {
            HttpListenerContext context;
            try
            {
                context = _listener.EndGetContext(result);
                _listener.BeginGetContext(Serve, null);
            }
            catch (Exception)
            {
                return; // closed
            }
            using (var response = context.Response)
            {
                string body;
                using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                {
                    body = reader.ReadToEnd();
                }
                var request = JsonConvert.DeserializeObject<LTRatingRequestModel>(body) ?? new LTRatingRequestModel();
                lock (_received)
                {
                    _received.Add(request);
                }
                var expected = new LTRatingRequestModel { CertificateSerialNumber = request.CertificateSerialNumber };
                new SignatureService(_certSerialNumber).Sign(expected);
                if (context.Request.HttpMethod != "POST" || request.Signature != expected.Signature)
                {
                    response.StatusCode = (int)HttpStatusCode.Forbidden;
                    return;
                }
                var answer = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(new LtRatingResponse { Results = Ratings.ToList() }));
                response.ContentType = "application/json";
                response.ContentLength64 = answer.Length;
                response.OutputStream.Write(answer, 0, answer.Length);
            }
        }
    }
}
