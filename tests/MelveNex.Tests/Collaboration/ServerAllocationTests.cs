using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using MelveNex.API.App.Routines;
using Newtonsoft.Json.Linq;
using Xunit;
using static MelveNex.Tests.Collaboration.Collaboration;

namespace MelveNex.Tests.Collaboration
{
    /// <summary>
    /// Job 46: the dedicated-server allocation for a space. ServerAllocator's own HttpClient is aimed at Unity's
    /// services; here every request it sends to a unity.com address is turned, just before it leaves, to a local
    /// listener that answers as the token exchange and the Multiplay allocations API would, and keeps what came.
    /// </summary>
    public sealed class ServerAllocationTests : IDisposable, IObserver<DiagnosticListener>, IObserver<KeyValuePair<string, object>>
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly string _local;
        private readonly IDisposable _allListeners;
        private readonly List<IDisposable> _subscriptions = new List<IDisposable>();

        /// <summary>The requests received: the address the program aimed at, method, Authorization header and body.</summary>
        private readonly ConcurrentQueue<(string url, string method, string authorization, string body)> _received =
            new ConcurrentQueue<(string, string, string, string)>();

        private readonly ConcurrentDictionary<string, string> _aimedAt = new ConcurrentDictionary<string, string>();

        public ServerAllocationTests()
        {
            _ = TestData.Folder;
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            _local = $"http://127.0.0.1:{port}";
            _listener.Prefixes.Add(_local + "/");
            _listener.Start();
            _listener.BeginGetContext(Answer, null);
            _allListeners = DiagnosticListener.AllListeners.Subscribe(this);
        }

        public void Dispose()
        {
            _allListeners.Dispose();
            foreach (IDisposable subscription in _subscriptions) subscription.Dispose();
            _listener.Close();
            Close();
        }

        private void Answer(IAsyncResult result)
        {
            HttpListenerContext context;
            try
            {
                context = _listener.EndGetContext(result);
                _listener.BeginGetContext(Answer, null);
            }
            catch (Exception)
            {
                return;
            }
            string body = new StreamReader(context.Request.InputStream).ReadToEnd();
            string path = context.Request.Url.PathAndQuery;
            _received.Enqueue((_aimedAt.TryGetValue(path, out string aimed) ? aimed : path, context.Request.HttpMethod,
                context.Request.Headers["Authorization"], body));
            byte[] answer = Encoding.UTF8.GetBytes(path.Contains("token-exchange")
                ? "{\"accessToken\":\"test-bearer-token\"}"
                : "{\"allocationId\":\"allocated\"}");
            context.Response.ContentType = "application/json";
            context.Response.OutputStream.Write(answer, 0, answer.Length);
            context.Response.Close();
        }

        public void OnNext(DiagnosticListener listener)
        {
            if (listener.Name == "HttpHandlerDiagnosticListener")
                _subscriptions.Add(listener.Subscribe(this, name => name == "System.Net.Http.Request"));
        }

        public void OnNext(KeyValuePair<string, object> value)
        {
            if (value.Value?.GetType().GetProperty("Request")?.GetValue(value.Value) is not HttpRequestMessage request) return;
            if (!request.RequestUri.Host.EndsWith("unity.com")) return;
            _aimedAt[request.RequestUri.PathAndQuery] = request.RequestUri.ToString();
            request.RequestUri = new Uri(_local + request.RequestUri.PathAndQuery);
        }

        public void OnCompleted()
        {
        }

        public void OnError(Exception error)
        {
        }

        [Fact]
        public void TheAllocationRequestAsksMultiplayForAServerOfTheSpace()
        {
            var space = OpenSpace("Server space");

            MultiplayerAPI.AllocateServer(space.SpaceId);
            Assert.True(RunUntil(() => _received.Count >= 2));

            var (tokenUrl, tokenMethod, tokenAuthorization, _) = _received.First();
            Assert.StartsWith("https://services.api.unity.com/auth/v1/token-exchange?projectId=", tokenUrl);
            Assert.Equal("POST", tokenMethod);
            Assert.StartsWith("Basic ", tokenAuthorization);

            var (url, method, authorization, body) = _received.Last();
            Assert.StartsWith("https://multiplay.services.api.unity.com/v1/allocations/projects/", url);
            Assert.EndsWith("/allocations", url);
            Assert.Equal("POST", method);
            Assert.Equal("Bearer test-bearer-token", authorization);
            JObject request = JObject.Parse(body);
            Assert.Equal(space.SpaceId, (string)request["allocationId"]);
            Assert.True((bool)request["restart"]);
        }

        [Fact]
        public void ASpaceIdThatIsNoUuidAllocatesNothing()
        {
            OpenSpace("Server space");
            var errors = new List<string>();
            Action<UnityEngine.LogType, string> log = (type, text) => { if (type == UnityEngine.LogType.Error) errors.Add(text); };
            UnityEngine.Debug.LogWritten += log;

            MultiplayerAPI.AllocateServer("not-a-uuid");
            UnityEngine.Debug.LogWritten -= log;

            Assert.Contains(errors, e => e.Contains("not a valid UUID"));
            Assert.Empty(_received);
        }
    }
}
