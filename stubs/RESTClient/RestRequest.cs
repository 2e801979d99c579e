// Stand-in for the RESTClient library (a small wrapper over UnityWebRequest that no registry serves):
// the request, its headers, and the answer handed to a callback.
using System;
using UnityEngine.Networking;

namespace RESTClient
{
    public enum Method { GET }

    public interface IRestResponse<T>
    {
        bool IsError { get; }
    }

    class RestResponse<T> : IRestResponse<T>
    {
        public bool IsError { get; set; }
    }

    public class RestRequest
    {
        public RestRequest(string url, Method method) { Request = new UnityWebRequest(url, method.ToString()); }
        public UnityWebRequest Request { get; private set; }
        public void AddHeader(string key, string value) { Request.SetRequestHeader(key, value); }

        // Hands the sent request's outcome to the callback.
        public void GetText<T>(Action<IRestResponse<T>> callback)
        {
            if (callback != null) callback(new RestResponse<T> { IsError = Request.error != null });
        }
    }
}
