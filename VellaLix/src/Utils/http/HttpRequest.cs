/*
 * Describes a request as a method, an address and JSON text, with one subclass per verb that fixes
 * the method, and its answer as a status code and raw bytes.
 */
using System;

namespace VellaLix.Utils.http
{
    /// <summary>One REST request: its method, address and optional JSON body.</summary>
    public abstract class HttpRequest
    {
        protected HttpRequest(Uri uri, string method)
        {
            Uri = uri;
            Method = method;
        }

        public Uri Uri { get; }

        public string Method { get; }

        /// <summary>
        /// Null until setData is called; HttpConnector sends it as UTF-8 JSON, and for a GET only
        /// when it is set.
        /// </summary>
        public string Data { get; private set; }

        public void setData(string data)
        {
            Data = data;
        }
    }

    public class HttpGet : HttpRequest
    {
        public HttpGet(Uri uri) : base(uri, "GET") { }
    }

    public class HttpPost : HttpRequest
    {
        public HttpPost(Uri uri) : base(uri, "POST") { }
    }

    public class HttpPut : HttpRequest
    {
        public HttpPut(Uri uri) : base(uri, "PUT") { }
    }

    /// <summary>The status code and body bytes of an answered request.</summary>
    public class HttpResponse
    {
        public HttpResponse(int code, byte[] data)
        {
            Code = code;
            Data = data;
        }

        public int Code { get; }

        public byte[] Data { get; }

        public bool hasData()
        {
            return Data != null && Data.Length > 0;
        }
    }
}
