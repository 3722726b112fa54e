// Stand-in for UnityEngine.WWW: HTTP through HttpClient (so HttpClient.DefaultProxy reaches it); not Unity's code.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : IDisposable
    {
        static HttpClient client;
        static IWebProxy proxy;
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
            // New client when the host changes HttpClient.DefaultProxy.
            if (client == null || proxy != HttpClient.DefaultProxy)
            {
                proxy = HttpClient.DefaultProxy;
                client = new HttpClient();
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
