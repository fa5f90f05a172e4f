// Stand-in for the Branch.io deep-link web service (its endpoints that create a short link from
// link data, answer a link's data when the link is opened, and draw a link's QR code). Links live
// in memory for the session; the QR code is a real one, drawn by the QRCoder package.
using System;
using System.Collections.Concurrent;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using QRCoder;

namespace Branch
{
    public static class BranchService
    {
        public const string LinkDomain = "https://welvenix.app.link/";

        private static readonly ConcurrentDictionary<string, JObject> Links = new ConcurrentDictionary<string, JObject>();

        /// <summary>
        /// Takes {"branch_key": ..., "data": {...}} and answers {"url": "<LinkDomain><id>"}.
        /// </summary>
        public static Task<string> CreateLink(string requestJson)
        {
            JObject request = JObject.Parse(requestJson);
            RequireKey(request);
            var data = request["data"] as JObject ?? new JObject();
            string id = Guid.NewGuid().ToString("N").Substring(0, 12);
            Links[id] = data;
            return Task.FromResult(new JObject { ["url"] = LinkDomain + id }.ToString());
        }

        /// <summary>
        /// Takes {"link_identifier": <link or its id>, "branch_key": ..., ...} and answers
        /// {"data": {...}} with the data the link was created with; an unknown link has no data.
        /// </summary>
        public static Task<string> LinkData(string requestJson)
        {
            JObject request = JObject.Parse(requestJson);
            RequireKey(request);
            string linkId = ((string)request["link_identifier"] ?? string.Empty).TrimEnd('/');
            linkId = linkId.Substring(linkId.LastIndexOf('/') + 1);
            JObject data = Links.TryGetValue(linkId, out JObject stored) ? (JObject)stored.DeepClone() : new JObject();
            return Task.FromResult(new JObject { ["data"] = data }.ToString());
        }

        /// <summary>
        /// The PNG bytes of a QR code that encodes the url.
        /// </summary>
        public static Task<byte[]> QRCode(string url)
        {
            using var generator = new QRCodeGenerator();
            using QRCodeData code = generator.CreateQrCode(url, QRCodeGenerator.ECCLevel.Q);
            return Task.FromResult(new PngByteQRCode(code).GetGraphic(8));
        }

        private static void RequireKey(JObject request)
        {
            if (string.IsNullOrEmpty((string)request["branch_key"]))
            {
                throw new InvalidOperationException("Branch request without branch_key.");
            }
        }
    }
}
