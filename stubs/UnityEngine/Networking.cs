// Stand-in for the Unity engine (not the engine itself): UnityWebRequest as a real HTTP form POST
// on System.Net.Http, with the results the engine reports.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWWForm
    {
        internal List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value)
        {
            fields.Add(new KeyValuePair<string, string>(fieldName, value));
        }
    }
}

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        public string text { get; internal set; }
    }

    public class DownloadHandlerBuffer : DownloadHandler
    {
    }

    /// <summary>
    /// Done once the reply has arrived; the frame that asks waits for it.
    /// </summary>
    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        internal Task request;

        /// <summary>
        /// This stub blocks until the reply arrives, then gives true; in Unity, isDone never blocks
        /// and stays false while the request runs.
        /// </summary>
        public override bool isDone
        {
            get
            {
                request.Wait();
                return true;
            }
        }
    }

    public class UnityWebRequest : IDisposable
    {
        /// <summary>
        /// Every request here times out after ten seconds; in Unity, timeout defaults to 0, which
        /// means no limit.
        /// </summary>
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };

        string url;
        WWWForm form;

        public DownloadHandler downloadHandler { get; set; }
        public bool isNetworkError { get; private set; }
        public bool isHttpError { get; private set; }
        public string error { get; private set; }

        /// <summary>
        /// A POST of the form's fields, url-encoded.
        /// </summary>
        public static UnityWebRequest Post(string uri, WWWForm form)
        {
            UnityWebRequest request = new UnityWebRequest();
            request.url = uri;
            request.form = form;
            request.downloadHandler = new DownloadHandlerBuffer();
            return request;
        }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            UnityWebRequestAsyncOperation operation = new UnityWebRequestAsyncOperation();
            operation.request = Send();
            return operation;
        }

        async Task Send()
        {
            try
            {
                using (HttpResponseMessage response = await client.PostAsync(url, new FormUrlEncodedContent(form.fields)).ConfigureAwait(false))
                {
                    int responseCode = (int)response.StatusCode;
                    if (downloadHandler != null)
                    {
                        downloadHandler.text = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                    }
                    if (responseCode >= 400)
                    {
                        isHttpError = true;
                        error = "HTTP/1.1 " + responseCode + " " + response.ReasonPhrase;
                    }
                }
            }
            catch (Exception e) when (e is HttpRequestException || e is TaskCanceledException)
            {
                isNetworkError = true;
                error = "Cannot connect to destination host";
            }
        }

        /// <summary>
        /// Does nothing in this stub; in Unity, Dispose frees the request's native resources.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
