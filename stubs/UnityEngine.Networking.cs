// Stand-in for Unity's UnityWebRequest: a real HTTP GET, made at once when the request is sent;
// yielding the operation waits one frame.
using System;
using System.Net.Http;
using System.Text;

namespace UnityEngine.Networking
{
    public class UnityWebRequest
    {
        private static readonly HttpClient client = new HttpClient();

        private readonly string url;
        public bool isNetworkError, isHttpError;
        public readonly DownloadHandler downloadHandler = new DownloadHandler();

        private UnityWebRequest(string url)
        {
            this.url = url;
        }

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri);

        public CustomYieldInstruction SendWebRequest()
        {
            try
            {
                // The GET completes before SendWebRequest returns, blocking the caller. Unity's
                // request runs asynchronously instead.
                HttpResponseMessage response = client.GetAsync(url).Result;
                isHttpError = !response.IsSuccessStatusCode;
                downloadHandler.data = response.Content.ReadAsByteArrayAsync().Result;
            }
            catch (AggregateException)
            {
                isNetworkError = true;
            }

            return new CustomYieldInstruction();
        }
    }

    public class DownloadHandler
    {
        public byte[] data;

        public string text => Encoding.UTF8.GetString(data);
    }
}
