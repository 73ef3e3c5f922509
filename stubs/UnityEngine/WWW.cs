// Engine stand-in: WWW, an HTTP GET that a coroutine can yield on until it is done.
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine {

    public class WWW {

        private static HttpClient _http = new HttpClient();
        private Task<string> _request;

        public WWW(string url) {
            _request = _http.GetStringAsync(url);
        }

        public bool isDone {
            get { return _request.IsCompleted; }
        }

        public string text {
            get { return _request.IsCompletedSuccessfully ? _request.Result : string.Empty; }
        }

        public string error {
            get { return _request.IsFaulted ? _request.Exception.GetBaseException().Message : null; }
        }
    }
}
