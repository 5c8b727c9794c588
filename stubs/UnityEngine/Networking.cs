// Stand-in for UnityEngine.Networking over HttpClient: the request runs in the background and the
// coroutine that yields its operation resumes once it is done.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
        public void AddField(string fieldName, string value) => fields.Add(new KeyValuePair<string, string>(fieldName, value));
    }
}

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        public string text { get; internal set; }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation { }

    public class UnityWebRequest : IDisposable
    {
        private static readonly HttpClient Client = new HttpClient();
        private readonly HttpRequestMessage _request;
        public DownloadHandler downloadHandler { get; } = new DownloadHandler();
        public bool isNetworkError { get; private set; }
        public bool isHttpError { get; private set; }
        public long responseCode { get; private set; }

        private UnityWebRequest(HttpRequestMessage request) { _request = request; }

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(new HttpRequestMessage(HttpMethod.Get, uri));

        public static UnityWebRequest Post(string uri, WWWForm formData) =>
            new UnityWebRequest(new HttpRequestMessage(HttpMethod.Post, uri) { Content = new FormUrlEncodedContent(formData.fields) });

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            var operation = new UnityWebRequestAsyncOperation();
            // The request runs on a thread-pool task, so the response fields and isDone are set
            // off the main thread, unlike Unity, which updates a request on its main thread.
            Task.Run(async () =>
            {
                try
                {
                    HttpResponseMessage response = await Client.SendAsync(_request);
                    responseCode = (long)response.StatusCode;
                    isHttpError = !response.IsSuccessStatusCode;
                    downloadHandler.text = await response.Content.ReadAsStringAsync();
                }
                catch (HttpRequestException)
                {
                    isNetworkError = true;
                }
                operation.isDone = true;
            });
            return operation;
        }

        public void Dispose() => _request.Dispose();
    }
}
