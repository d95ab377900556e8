/*
 * Every answered request becomes an HttpResponse with its status code and body, error statuses
 * included; only a request that got no answer gives null.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

namespace VellaLix.Utils.http
{
    /// <summary>
    /// Sends requests with HttpWebRequest on a worker thread and hands the answer to the callback
    /// there. A request that gets no answer at all (no connection, timeout) hands on null.
    /// </summary>
    public static class HttpConnector
    {
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger("HttpConnector");

        /// <param name="timeoutSeconds">how long to wait for the answer</param>
        /// <param name="state">caller data; not sent</param>
        /// <param name="async">false runs the request on the calling thread</param>
        public static void postExecute(HttpRequest request, Action<HttpResponse> callback, int timeoutSeconds, object state, bool async)
        {
            // With async, an exception from the request or the callback is logged by postRunAction
            // and not rethrown; without it, an exception in the callback reaches the caller.
            if (async)
                postRunAction(() => callback(execute(request, timeoutSeconds)));
            else
                callback(execute(request, timeoutSeconds));
        }

        public static void postRunAction(Action action)
        {
            ThreadPool.QueueUserWorkItem(_ =>
            {
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    log.Error("postRunAction: " + e);
                }
            });
        }

        public static HttpResponse execute(HttpRequest request, int timeoutSeconds)
        {
            try
            {
                var web = (HttpWebRequest)WebRequest.Create(request.Uri);
                web.Method = request.Method;
                // Seconds become milliseconds, so 5 gives 5000; the same limit applies to getting
                // the response and to each read or write on its streams.
                web.Timeout = timeoutSeconds * 1000;
                web.ReadWriteTimeout = timeoutSeconds * 1000;
                web.Accept = "application/json";
                // A body is sent whenever there is data, or for any method but GET; a PUT or POST
                // without data sends an empty body with Content-Length 0.
                if (request.Data != null || request.Method != "GET")
                {
                    byte[] body = Encoding.UTF8.GetBytes(request.Data ?? string.Empty);
                    web.ContentType = "application/json; charset=utf-8";
                    web.ContentLength = body.Length;
                    using (Stream stream = web.GetRequestStream())
                    {
                        stream.Write(body, 0, body.Length);
                    }
                }
                using (var response = (HttpWebResponse)web.GetResponse())
                {
                    return Read(response);
                }
            }
            catch (WebException e) when (e.Response is HttpWebResponse errorResponse)
            {
                // HttpWebRequest throws for error statuses such as 404 or 500 but still carries
                // the answer, which is read here so the caller gets its code and body. A
                // WebException without an answer falls to the next catch.
                using (errorResponse)
                {
                    return Read(errorResponse);
                }
            }
            catch (Exception e)
            {
                log.Warn(request.Method + " " + request.Uri.AbsolutePath + " got no answer: " + e.Message);
                return null;
            }
        }

        private static HttpResponse Read(HttpWebResponse response)
        {
            using (var body = new MemoryStream())
            {
                // A response without a stream yields an empty body, which hasData reports as no
                // data.
                response.GetResponseStream()?.CopyTo(body);
                return new HttpResponse((int)response.StatusCode, body.ToArray());
            }
        }
    }
}
