// Stand-in of UnityEngine.Networking.UnityWebRequest (Unity's engine API) for running the scripts under plain .NET:
// real HTTP through HttpClient; the request finishes on the main thread at the start of a frame, as in Unity.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class DownloadHandler : IDisposable
    {
        public string text { get; internal set; }

        public void Dispose()
        {
        }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
    }

    public class UnityWebRequest : IDisposable
    {
        /// <summary>
        /// Unity's enum also has DataProcessingError, which this stub never reports.
        /// </summary>
        public enum Result
        {
            InProgress,
            Success,
            ConnectionError,
            ProtocolError
        }

        private static readonly HttpClient client = new HttpClient { Timeout = System.Threading.Timeout.InfiniteTimeSpan };
        private static readonly List<UnityWebRequest> inFlight = new List<UnityWebRequest>();
        private WWWForm form;
        private UnityWebRequestAsyncOperation operation;
        private volatile bool finishedOnThread;

        static UnityWebRequest()
        {
            Loop.FrameStarted += CompleteFinished;
        }

        public UnityWebRequest(string url, string method)
        {
            this.url = url;
            this.method = method;
            downloadHandler = new DownloadHandler();
        }

        public string url { get; }

        public string method { get; }

        /// <summary>Seconds before the request is given up with a ConnectionError; 0 waits for ever.</summary>
        public int timeout { get; set; }

        public Result result { get; private set; } = Result.InProgress;

        public string error { get; private set; }

        public long responseCode { get; private set; }

        public DownloadHandler downloadHandler { get; set; }

        public static UnityWebRequest Post(string uri, WWWForm formData) => new UnityWebRequest(uri, "POST") { form = formData };

        /// <summary>
        /// Nothing here stops a second send of the same request; Unity throws
        /// InvalidOperationException when SendWebRequest is called on a request already sent.
        /// </summary>
        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            operation = new UnityWebRequestAsyncOperation();
            lock (inFlight)
            {
                inFlight.Add(this);
            }
            Interlocked.Increment(ref Loop.PendingIo);
            Task.Run(Send);
            return operation;
        }

        private async Task Send()
        {
            using var cancel = timeout > 0 ? new CancellationTokenSource(TimeSpan.FromSeconds(timeout)) : new CancellationTokenSource();
            try
            {
                using var message = new HttpRequestMessage(new HttpMethod(method), url);
                if (form != null)
                {
                    message.Content = new FormUrlEncodedContent(form.fields);
                }
                using HttpResponseMessage response = await client.SendAsync(message, cancel.Token);
                byte[] body = await response.Content.ReadAsByteArrayAsync(cancel.Token);
                responseCode = (long)response.StatusCode;
                downloadHandler.text = System.Text.Encoding.UTF8.GetString(body);
                if (responseCode >= 400)
                {
                    result = Result.ProtocolError;
                    error = $"HTTP/1.1 {responseCode} {response.ReasonPhrase}";
                }
                else
                {
                    result = Result.Success;
                }
            }
            catch (OperationCanceledException)
            {
                result = Result.ConnectionError;
                error = "Request timeout";
            }
            catch (HttpRequestException e)
            {
                result = Result.ConnectionError;
                error = e.HttpRequestError == HttpRequestError.NameResolutionError ? "Cannot resolve destination host" : "Cannot connect to destination host";
            }
            catch (Exception e)
            {
                result = Result.ConnectionError;
                error = e.Message;
            }
            finishedOnThread = true;
        }

        /// <summary>Completes the requests whose answer has come. The flag is read once per request: one that finishes
        /// while this runs stays in flight until the next frame.</summary>
        private static void CompleteFinished()
        {
            List<UnityWebRequest> done;
            lock (inFlight)
            {
                done = inFlight.FindAll(r => r.finishedOnThread);
                foreach (UnityWebRequest request in done)
                {
                    inFlight.Remove(request);
                }
            }
            foreach (UnityWebRequest request in done)
            {
                Interlocked.Decrement(ref Loop.PendingIo);
                request.operation.Complete();
            }
        }

        /// <summary>
        /// Empty here; Unity's Dispose also disposes the download handler by default and releases
        /// the request's resources.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
