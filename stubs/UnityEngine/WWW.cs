// Stand-in for UnityEngine.WWW: HTTP(S) through HttpClient (so HttpClient.DefaultProxy reaches it), trusting the
// root that StandIn.SetTrustedRoot sets as the device's store; not Unity's code.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : IDisposable
    {
        static HttpClient client;
        static IWebProxy proxy;
        static X509Certificate2 root;
        internal static X509Certificate2 trustedRoot;
        readonly CancellationTokenSource cancel = new CancellationTokenSource();
        readonly Task<string> task;

        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            HttpRequestMessage request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
            if (postData != null)
                request.Content = new ByteArrayContent(postData);
            foreach (var header in headers ?? new Dictionary<string, string>())
                if (header.Key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase) && request.Content != null)
                    request.Content.Headers.ContentType = MediaTypeHeaderValue.Parse(header.Value);
                else
                    request.Headers.TryAddWithoutValidation(header.Key, header.Value);
            // New client when the host changes HttpClient.DefaultProxy or the trusted root.
            if (client == null || proxy != HttpClient.DefaultProxy || root != trustedRoot)
            {
                proxy = HttpClient.DefaultProxy;
                root = trustedRoot;
                SocketsHttpHandler handler = new SocketsHttpHandler { Proxy = proxy };
                if (root != null)
                {
                    X509ChainPolicy policy = new X509ChainPolicy { TrustMode = X509ChainTrustMode.CustomRootTrust, RevocationMode = X509RevocationMode.NoCheck };
                    policy.CustomTrustStore.Add(root);
                    handler.SslOptions.CertificateChainPolicy = policy;
                }
                client = new HttpClient(handler);
            }
            task = Send(client, request);
        }

        async Task<string> Send(HttpClient _client, HttpRequestMessage _request)
        {
            using HttpResponseMessage response = await _client.SendAsync(_request, cancel.Token);
            response.EnsureSuccessStatusCode();
            return await response.Content.ReadAsStringAsync();
        }

        public bool isDone => task.IsCompleted;
        public string text => task.IsCompletedSuccessfully ? task.Result : "";
        public string error => task.Exception?.GetBaseException().Message ?? (task.IsCanceled ? "aborted" : null);
        public void Dispose() => cancel.Cancel();
    }
}
