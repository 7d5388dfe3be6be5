// Stand-in for the engine's WWW and WWWForm: real HTTP through HttpClient, answered before the frame goes on. The request goes
// to StandIn.ServerUrl (scheme, host and port replaced, path and query kept); unset, it fails at once as with
// no connection.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public static class StandInHttp
    {
        internal static readonly HttpClient Client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

        // The address a request for argUrl goes to, or null when no server is set.
        public static string MapUrl(string argUrl)
        {
            Uri uri;
            if (string.IsNullOrEmpty(StandIn.ServerUrl) || !Uri.TryCreate(argUrl, UriKind.Absolute, out uri)) return null;
            return StandIn.ServerUrl.TrimEnd('/') + uri.PathAndQuery;
        }
    }
}

namespace UnityEngine
{
    public class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> Fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value) { Fields.Add(new KeyValuePair<string, string>(fieldName, value)); }

        public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }
    }

    public class WWW : CustomYieldInstruction, IDisposable
    {
        private sealed class Result
        {
            public byte[] Bytes;
            public string Error;
        }

        private volatile Result _result;
        private readonly CancellationTokenSource _cancel = new CancellationTokenSource();

        public WWW(string url) : this(url, null) { }

        public WWW(string url, WWWForm form)
        {
            string target = Networking.StandInHttp.MapUrl(url);
            if (target == null)
                _result = new Result { Error = "Cannot resolve destination host" };
            else
                // The host steps frames faster than real time, so the frame waits for the answer, as if the
                // network took no game time; otherwise NetManager's timeout would run out first.
                Task.Run(() => fetch(target, form)).Wait();
        }

        private async Task fetch(string argTarget, WWWForm argForm)
        {
            try
            {
                HttpResponseMessage response = argForm == null
                    ? await Networking.StandInHttp.Client.GetAsync(argTarget, _cancel.Token)
                    : await Networking.StandInHttp.Client.PostAsync(argTarget, new FormUrlEncodedContent(argForm.Fields), _cancel.Token);
                byte[] body = await response.Content.ReadAsByteArrayAsync();
                _result = new Result { Bytes = body, Error = response.IsSuccessStatusCode ? null : (int)response.StatusCode + " " + response.ReasonPhrase };
            }
            catch (Exception e)
            {
                _result = new Result { Error = e.Message };
            }
        }

        public bool isDone { get { return _result != null; } }

        public string error { get { Result result = _result; return result == null ? null : result.Error; } }

        public string text { get { Result result = _result; return result == null || result.Bytes == null ? string.Empty : Encoding.UTF8.GetString(result.Bytes); } }

        public override bool keepWaiting { get { return !isDone; } }

        public void Dispose() { _cancel.Cancel(); }
    }
}
