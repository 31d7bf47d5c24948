// Stand-in for UnityEngine.WWW: a real HTTP request (System.Net.Http) to the URL given, waited on like a coroutine yield.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        public static string redirectHost = Environment.GetEnvironmentVariable("STANDIN_NET_HOST") ?? "127.0.0.1";
        static readonly HttpClient _client = new HttpClient { Timeout = TimeSpan.FromSeconds(20) };
        readonly Task _task;
        byte[] _bytes;
        string _error;

        public WWW(string url, WWWForm form) : this(url, form.data, form.headers)
        {
        }

        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            _task = Send(Redirect(url), postData, headers);
        }

        public bool isDone
        {
            get
            {
                if (!_task.IsCompleted)
                {
                    // Blocks the caller up to 10 ms per read while the request runs, which Unity's
                    // isDone does not.
                    _task.Wait(10);
                }
                return _task.IsCompleted;
            }
        }

        public string error
        {
            get { return isDone ? _error : null; }
        }

        public byte[] bytes
        {
            get { return isDone ? _bytes ?? new byte[0] : new byte[0]; }
        }

        public string text
        {
            get { return Encoding.UTF8.GetString(bytes); }
        }

        public override bool keepWaiting
        {
            get { return !isDone; }
        }

        /// <summary>
        /// Does nothing; Unity's Dispose aborts a request still in progress.
        /// </summary>
        public void Dispose()
        {
        }

        static string Redirect(string url)
        {
            if (string.IsNullOrEmpty(redirectHost) || !Uri.TryCreate(url, UriKind.Absolute, out Uri uri))
            {
                return url;
            }
            return new UriBuilder(uri) { Host = redirectHost }.Uri.ToString();
        }

        async Task Send(string target, byte[] postData, Dictionary<string, string> headers)
        {
            try
            {
                var request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, target);
                if (postData != null)
                {
                    request.Content = new ByteArrayContent(postData);
                }
                foreach (var h in headers ?? new Dictionary<string, string>())
                {
                    if (!request.Headers.TryAddWithoutValidation(h.Key, h.Value) && request.Content != null)
                    {
                        request.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                    }
                }
                using (HttpResponseMessage response = await _client.SendAsync(request).ConfigureAwait(false))
                {
                    _bytes = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                    if (!response.IsSuccessStatusCode)
                    {
                        _error = (int)response.StatusCode + " " + response.ReasonPhrase;
                    }
                }
            }
            catch (Exception ex)
            {
                _error = ex.InnerException?.Message ?? ex.Message;
            }
        }
    }
}
