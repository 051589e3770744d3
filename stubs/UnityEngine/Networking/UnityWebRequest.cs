// Stand-in for Unity's UnityWebRequest: real HTTP through HttpClient, finished on the frame loop by a hidden runner object.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    /// <summary>
    /// This DownloadHandler exposes neither data nor text, both of which Unity's offers. Unity also
    /// makes downloadHandler, url, method, responseCode and isDone public on UnityWebRequest, while
    /// they are private here.
    /// </summary>
    public class DownloadHandler : IDisposable
    {
        internal byte[] bytes = new byte[0];

        public void Dispose()
        {
        }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; internal set; }
    }

    public class UnityWebRequest : IDisposable
    {
        /// <summary>
        /// Unity's Result also has DataProcessingError, which this stub lacks.
        /// </summary>
        public enum Result
        {
            InProgress,
            Success,
            ConnectionError,
            ProtocolError
        }

        private static readonly HttpClient client = new HttpClient();

        private byte[] body;
        private string contentType;
        private CancellationTokenSource cancel;
        private Task<Reply> pending;
        private UnityWebRequestAsyncOperation operation;
        private bool aborted;

        private sealed class Reply
        {
            public Result result;
            public string error;
            public long code;
            public byte[] body = new byte[0];
        }

        private UnityWebRequest(string url, string method)
        {
            this.url = url;
            this.method = method;
            downloadHandler = new DownloadHandler();
        }

        private string url { get; set; }
        private string method { get; set; }
        private DownloadHandler downloadHandler { get; set; }
        public Result result { get; private set; } = Result.InProgress;
        public string error { get; private set; }
        private long responseCode { get; set; }
        private bool isDone { get; set; }

        public static UnityWebRequest Post(string uri, WWWForm formData)
        {
            UnityWebRequest request = new UnityWebRequest(uri, "POST");
            request.body = formData.data;
            request.contentType = formData.headers["Content-Type"];
            return request;
        }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (operation != null)
                throw new InvalidOperationException("UnityWebRequest has already been sent; its field cannot be changed");
            operation = new UnityWebRequestAsyncOperation { webRequest = this };
            cancel = new CancellationTokenSource();
            pending = Send(method, url, body, contentType, cancel.Token);
            WebRequestRunner.Track(this);
            return operation;
        }

        private static async Task<Reply> Send(string method, string url, byte[] body, string contentType, CancellationToken token)
        {
            Reply reply = new Reply();
            try
            {
                using (HttpRequestMessage message = new HttpRequestMessage(new HttpMethod(method), url))
                {
                    if (body != null)
                    {
                        message.Content = new ByteArrayContent(body);
                        message.Content.Headers.TryAddWithoutValidation("Content-Type", contentType);
                    }
                    using (HttpResponseMessage response = await client.SendAsync(message, token).ConfigureAwait(false))
                    {
                        reply.code = (long)response.StatusCode;
                        reply.body = await response.Content.ReadAsByteArrayAsync(token).ConfigureAwait(false);
                        reply.result = reply.code >= 400 ? Result.ProtocolError : Result.Success;
                        if (reply.code >= 400)
                            reply.error = "HTTP/1.1 " + reply.code + " " + response.ReasonPhrase;
                    }
                }
            }
            catch (HttpRequestException e)
            {
                reply.result = Result.ConnectionError;
                SocketError code = (e.InnerException as SocketException)?.SocketErrorCode ?? SocketError.SocketError;
                bool unresolved = code == SocketError.HostNotFound || code == SocketError.NoData || code == SocketError.TryAgain;
                reply.error = unresolved ? "Cannot resolve destination host" : "Cannot connect to destination host";
            }
            catch (Exception e)
            {
                reply.result = Result.ConnectionError;
                reply.error = e is UriFormatException || e is InvalidOperationException ? "Cannot resolve destination host" : e.Message;
            }
            return reply;
        }

        internal bool TryFinish()
        {
            if (pending == null || !pending.IsCompleted)
                return false;
            Reply reply = pending.Result;
            pending = null;
            result = reply.result;
            error = aborted ? "Request aborted" : reply.error;
            responseCode = reply.code;
            if (downloadHandler != null)
                downloadHandler.bytes = reply.body;
            isDone = true;
            operation.Complete();
            return true;
        }

        /// <summary>
        /// Abort is private here and is reached only through Dispose, whereas Unity exposes Abort
        /// publicly.
        /// </summary>
        private void Abort()
        {
            if (pending == null || cancel == null)
                return;
            aborted = true;
            cancel.Cancel();
        }

        public void Dispose()
        {
            Abort();
            WebRequestRunner.Forget(this);
            cancel?.Dispose();
            cancel = null;
            downloadHandler?.Dispose();
        }
    }

    internal sealed class WebRequestRunner : MonoBehaviour
    {
        private static WebRequestRunner instance;
        private static readonly List<UnityWebRequest> requests = new List<UnityWebRequest>();

        internal static void Track(UnityWebRequest request)
        {
            if (instance == null)
            {
                GameObject go = new GameObject("UnityWebRequestRunner");
                DontDestroyOnLoad(go);
                instance = go.AddComponent<WebRequestRunner>();
            }
            requests.Add(request);
        }

        internal static void Forget(UnityWebRequest request)
        {
            requests.Remove(request);
        }

        private void Update()
        {
            foreach (UnityWebRequest request in requests.ToArray())
            {
                if (requests.Contains(request) && request.TryFinish())
                    requests.Remove(request);
            }
        }
    }
}
