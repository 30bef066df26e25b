// Stand-in for the Unity engine (not rebuilt here): web requests over HttpClient, or local file reads, on a background task.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        public byte[] data { get; internal set; } = new byte[0];
        public string text => System.Text.Encoding.UTF8.GetString(data);
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        readonly UnityWebRequest request;
        internal UnityWebRequestAsyncOperation(UnityWebRequest request) { this.request = request; }
        /// <summary>
        /// isDone can turn true at any moment from a background thread here, while Unity updates a
        /// request's state between frames on the main thread.
        /// </summary>
        public override bool isDone => request.done;
        public override float progress => request.done ? 1 : (request.uploadProgress + request.downloadProgress) / 2;
    }

    public class UnityWebRequest : IDisposable
    {
        static readonly HttpClient client = new HttpClient { Timeout = Timeout.InfiniteTimeSpan };
        readonly Dictionary<string, string> headers = new Dictionary<string, string>();
        readonly CancellationTokenSource cancel = new CancellationTokenSource();
        readonly string url;
        byte[] body;
        string contentType;
        internal volatile bool done;
        internal volatile float uploadProgress, downloadProgress;

        public string method { get; set; }
        public DownloadHandler downloadHandler { get; } = new DownloadHandler();
        public long responseCode { get; private set; }
        public string error { get; private set; }
        public bool isNetworkError { get; private set; }
        public bool isHttpError => responseCode >= 400;

        UnityWebRequest(string url, string method)
        {
            this.url = url;
            this.method = method;
        }

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, "GET");

        public static UnityWebRequest Post(string uri, WWWForm formData) =>
            new UnityWebRequest(uri, "POST") { body = formData.Body(out string type), contentType = type };

        public void SetRequestHeader(string name, string value) => headers[name] = value;

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            // A second call starts another run on the same request here, whereas Unity throws
            // InvalidOperationException for a request that was already sent.
            Task.Run(Run);
            return new UnityWebRequestAsyncOperation(this);
        }

        async Task Run()
        {
            try
            {
                if (url.StartsWith("file://") || !url.Contains("://"))
                    downloadHandler.data = File.ReadAllBytes(url.StartsWith("file://") ? Uri.UnescapeDataString(url.Substring(7)) : url);
                else
                    await Send();
            }
            catch (Exception)
            {
                isNetworkError = true;
                error = "Cannot connect to destination host";
                downloadHandler.data = new byte[0];
            }
            done = true;
        }

        async Task Send()
        {
            var message = new HttpRequestMessage(new HttpMethod(method), url);
            if (body == null) uploadProgress = 1;
            else
            {
                message.Content = new UploadContent(body, p => uploadProgress = p);
                message.Content.Headers.TryAddWithoutValidation("Content-Type", contentType);
            }
            foreach (var header in headers)
                if (!message.Headers.TryAddWithoutValidation(header.Key, header.Value))
                    message.Content?.Headers.TryAddWithoutValidation(header.Key, header.Value);
            using (var response = await client.SendAsync(message, HttpCompletionOption.ResponseHeadersRead, cancel.Token))
            {
                long? total = response.Content.Headers.ContentLength;
                var buffer = new MemoryStream();
                using (var stream = await response.Content.ReadAsStreamAsync())
                {
                    var chunk = new byte[81920];
                    int read;
                    while ((read = await stream.ReadAsync(chunk, 0, chunk.Length, cancel.Token)) > 0)
                    {
                        buffer.Write(chunk, 0, read);
                        if (total > 0) downloadProgress = (float)buffer.Length / total.Value;
                    }
                }
                downloadHandler.data = buffer.ToArray();
                responseCode = (long)response.StatusCode;
                if (isHttpError) error = $"HTTP/{response.Version} {responseCode} {response.ReasonPhrase}";
            }
        }

        public void Dispose() => cancel.Cancel();

        class UploadContent : HttpContent
        {
            readonly byte[] data;
            readonly Action<float> report;

            public UploadContent(byte[] data, Action<float> report)
            {
                this.data = data;
                this.report = report;
            }

            protected override async Task SerializeToStreamAsync(Stream stream, TransportContext context)
            {
                for (int sent = 0; sent < data.Length;)
                {
                    int count = Math.Min(65536, data.Length - sent);
                    await stream.WriteAsync(data, sent, count);
                    sent += count;
                    report((float)sent / data.Length);
                }
            }

            protected override bool TryComputeLength(out long length)
            {
                length = data.Length;
                return true;
            }
        }
    }
}
