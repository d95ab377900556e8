/*
 * Turns a REST request into an observable that yields exactly one RxHttpResult and then completes.
 * Nothing is sent until a subscriber attaches, and each subscription sends the request again, on a
 * thread-pool thread with a five-second timeout. A successful body is parsed into Data and a
 * refused one is kept as text in ErrorDataBuf. An exception thrown while mapping or parsing
 * becomes ServerError with its message.
 */
using System;
using System.Reactive.Linq;
using System.Text;
using VellaLix.Module.RestAPI;
using VellaLix.Utils;
using VellaLix.Utils.http;

namespace VellaLix.Service.RestAPI.Rx
{
    /// <summary>
    /// Base of the observable REST APIs. Each request is sent through HttpConnector when a
    /// subscriber attaches, and its status is mapped by the same rules as
    /// RestAPI.GetRestResponseStatusCode, which RestAPI installs as StatusMapper.
    /// </summary>
    public abstract class RxRestAPI
    {
        protected const string EncodingUTF8 = "UTF-8";

        /// <summary>
        /// Must be assigned before the first answer arrives. It is called with null when
        /// HttpConnector got no answer at all, and an exception it throws ends as ServerError.
        /// </summary>
        public static Func<HttpResponse, RestAPIResults> StatusMapper;

        protected RestUris uris;

        protected RxRestAPI(RestUris uris)
        {
            this.uris = uris;
        }

        protected IObservable<RxHttpResult<T>> GetObjectResultObservable<T>(HttpRequest request)
        {
            return Send(request, body => JsonUtil.toObject<T>(body));
        }

        protected IObservable<RxHttpResult<string>> GetStringResultObservable(HttpRequest request)
        {
            return Send(request, body => body);
        }

        protected IObservable<RxHttpResult> GetNoDataResultObservable(HttpRequest request)
        {
            // Send<object> fits the RxHttpResult return type because IObservable is covariant; the
            // parser ignores the body, so Data stays null.
            return Send<object>(request, body => null);
        }

        private IObservable<RxHttpResult<T>> Send<T>(HttpRequest request, Func<string, T> parse)
        {
            return Observable.Create<RxHttpResult<T>>(observer =>
            {
                // 5 is the timeout in seconds, null the unused state, and true puts the work on
                // the thread pool.
                HttpConnector.postExecute(request, response =>
                {
                    RxHttpResult<T> result;
                    try
                    {
                        result = ToResult(response, parse);
                    }
                    catch (Exception e)
                    {
                        result = new RxHttpResult<T>(RestAPIResults.ServerError, e.Message);
                    }
                    observer.OnNext(result);
                    observer.OnCompleted();
                }, 5, null, true);
                // Disposing the subscription does not cancel a request already sent.
                return () => { };
            });
        }

        private static RxHttpResult<T> ToResult<T>(HttpResponse response, Func<string, T> parse)
        {
            RestAPIResults code = StatusMapper(response);
            // An empty body counts as none, so a successful request without a body yields
            // default(T) without calling parse.
            string body = response != null && response.hasData() ? Encoding.UTF8.GetString(response.Data) : null;
            // A refused request keeps the raw body text for the caller and parses nothing.
            if (code != RestAPIResults.NoError)
                return new RxHttpResult<T>(code, body);
            return new RxHttpResult<T>(code, null) { Data = body == null ? default(T) : parse(body) };
        }
    }

    /// <summary>The outcome of a request whose body is not wanted.</summary>
    public class RxHttpResult
    {
        public RxHttpResult(RestAPIResults code, string errorDataBuf)
        {
            Code = code;
            ErrorDataBuf = errorDataBuf;
        }

        public RestAPIResults Code { get; }

        /// <summary>The body of a refused request, or null.</summary>
        public string ErrorDataBuf { get; }

        public bool IsNoError()
        {
            return Code == RestAPIResults.NoError;
        }
    }

    public class RxHttpResult<T> : RxHttpResult
    {
        public RxHttpResult(RestAPIResults code, string errorDataBuf) : base(code, errorDataBuf) { }

        public T Data { get; set; }
    }

    /// <summary>Ends an observable chain with the result of a refused request.</summary>
    public class RxHttpException : Exception
    {
        public RxHttpException(RestAPIResults code) : base("REST request failed: " + code)
        {
            Code = code;
        }

        public RestAPIResults Code { get; }
    }
}
