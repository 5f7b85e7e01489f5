// Stand-in for the Unity engine: UnityEngine.WWW, a real HTTP GET (HttpClient) that a coroutine waits on.
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction
    {
        private static readonly HttpClient client = new HttpClient();
        private readonly Task<string> request;

        public WWW(string url)
        {
            request = client.GetStringAsync(url);
        }

        public bool isDone => request.IsCompleted;

        public override bool keepWaiting => !isDone;

        // The body once the request has finished; empty while it runs or when it failed.
        public string text => request.IsCompletedSuccessfully ? request.Result : "";

        public static string EscapeURL(string s) => WebUtility.UrlEncode(s);
    }
}
