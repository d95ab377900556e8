// Stand-in for the meeting cloud server's REST API, which cannot be had here: an HttpListener on
// a loopback port that serves the endpoints the client's RestUris builds, over its own in-memory
// data (ServerData). It runs in-process in the tests and by hand: mono MeetingServer.exe PORT [data.json]
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace MeetingServer
{
    /// <summary>What a handler answers: an HTTP status and a body that is sent as JSON (a string as it is).</summary>
    public class Reply
    {
        public int Status = 200;
        public object Body;

        public static Reply Ok(object body = null) => new Reply { Body = body };

        /// <summary>A refusal with the server's errorCode in the body, as the client maps it.</summary>
        public static Reply Error(int status, int errorCode, string message = null) =>
            new Reply { Status = status, Body = new { errorCode, userMessage = message ?? "error " + errorCode } };

        /// <summary>A refusal whose body also names the account it is about.</summary>
        public static Reply Error(int status, int errorCode, string message, string account) =>
            new Reply { Status = status, Body = new { errorCode, userMessage = message, detail = new { account } } };
    }

    /// <summary>One request as the handlers see it.</summary>
    public class Req
    {
        public string Method;
        public string Path;
        public Match Route;
        public System.Collections.Specialized.NameValueCollection Query;
        public string RawBody;
        public JObject Body;
        /// <summary>The session of the securityKey the request carries, or null.</summary>
        public Session Session;

        public string Arg(string name) => Route.Groups[name].Value;
        public string Field(string name) => Body?[name]?.Type == JTokenType.Null ? null : Body?[name]?.ToString();
    }

    public partial class MeetingServer : IDisposable
    {
        private const string ApiPath = "/api/rest/v3/";
        private readonly HttpListener listener = new HttpListener();
        private readonly List<(string method, Regex path, bool secure, Func<Req, Reply> handler)> routes = new List<(string, Regex, bool, Func<Req, Reply>)>();
        private readonly Random random = new Random();

        public ServerData Data { get; }
        public int Port { get; }
        /// <summary>The address to put in the client's server address setting.</summary>
        public string Address => "http://127.0.0.1:" + Port;
        /// <summary>The domain part of the call URIs this server hands out.</summary>
        public string CallDomain => "127.0.0.1:" + Port;

        public MeetingServer(int port, ServerData data)
        {
            Port = port;
            Data = data ?? new ServerData();
            RegisterLoginRoutes();
            RegisterAccountRoutes();
            RegisterMeetingRoutes();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        }

        /// <summary>Starts on a free loopback port.</summary>
        public static MeetingServer StartOnFreePort(ServerData data)
        {
            var probe = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            var server = new MeetingServer(port, data);
            server.Start();
            return server;
        }

        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 8090;
            ServerData data = args.Length > 1 ? ServerData.Load(args[1]) : new ServerData();
            using (var server = new MeetingServer(port, data))
            {
                server.Start();
                Console.WriteLine("Meeting server stand-in on " + server.Address + " (Ctrl+C ends it)");
                Thread.Sleep(Timeout.Infinite);
            }
        }

        public void Start()
        {
            listener.Start();
            new Thread(() =>
            {
                while (listener.IsListening)
                {
                    HttpListenerContext context;
                    try
                    {
                        context = listener.GetContext();
                    }
                    catch (Exception)
                    {
                        return;
                    }
                    ThreadPool.QueueUserWorkItem(_ => Serve(context));
                }
            }) { IsBackground = true }.Start();
        }

        public void Dispose()
        {
            if (listener.IsListening) listener.Stop();
            listener.Close();
        }

        /// <summary>Adds a route; path is below the API root and may hold named groups, e.g. "meeting/(?&lt;number&gt;[^/]+)/share".</summary>
        protected void On(string method, string path, Func<Req, Reply> handler, bool secure = false)
        {
            routes.Add((method, new Regex("^" + path + "$"), secure, handler));
        }

        private void Serve(HttpListenerContext context)
        {
            Reply reply;
            try
            {
                reply = Handle(context.Request);
            }
            catch (Exception e)
            {
                reply = new Reply { Status = 500, Body = new { errorCode = 0, userMessage = e.Message } };
            }
            try
            {
                var response = context.Response;
                response.StatusCode = reply.Status;
                if (reply.Body != null)
                {
                    byte[] body = Encoding.UTF8.GetBytes(reply.Body as string ?? JsonConvert.SerializeObject(reply.Body));
                    response.ContentType = "application/json; charset=utf-8";
                    response.ContentLength64 = body.Length;
                    response.OutputStream.Write(body, 0, body.Length);
                }
                response.Close();
            }
            catch (Exception)
            {
            }
        }

        private Reply Handle(HttpListenerRequest request)
        {
            string rawPath = request.Url.AbsolutePath;
            if (!rawPath.StartsWith(ApiPath)) return Reply.Error(404, 0, "not found");
            string path = rawPath.Substring(ApiPath.Length);
            string rawBody;
            using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
            {
                rawBody = reader.ReadToEnd();
            }
            foreach (var route in routes)
            {
                Match match = route.path.Match(path);
                if (route.method != request.HttpMethod || !match.Success) continue;
                var req = new Req
                {
                    Method = request.HttpMethod,
                    Path = path,
                    Route = match,
                    Query = System.Web.HttpUtility.ParseQueryString(request.Url.Query, Encoding.UTF8),
                    RawBody = rawBody,
                };
                if (rawBody.TrimStart().StartsWith("{"))
                {
                    req.Body = JObject.Parse(rawBody);
                }
                lock (Data)
                {
                    string key = req.Query["securityKey"];
                    req.Session = key == null ? null : Data.Sessions.FirstOrDefault(s => s.SecurityKey == key);
                    if (route.secure && req.Session == null) return Reply.Error(401, 0, "invalid security key");
                    return route.handler(req);
                }
            }
            return Reply.Error(404, 0, "no such endpoint: " + request.HttpMethod + " " + path);
        }

        /// <summary>A new decimal number of the given length.</summary>
        internal string NewDigits(int length)
        {
            var sb = new StringBuilder();
            for (int i = 0; i < length; i++) sb.Append((char)('0' + random.Next(10)));
            return sb.ToString();
        }
    }
}
