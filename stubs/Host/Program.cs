// Stand-in for IIS, which is not on this machine: a console program that creates the ASP.NET
// application for src\ with System.Web.Hosting and feeds it the requests an HttpListener on
// 127.0.0.1 receives. Usage: mono AutomationStudioHost.exe [port] [application folder].
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System.Web;
using System.Web.Hosting;

namespace AutomationStudioHost
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 5000;
            string appDir = Path.GetFullPath(args.Length > 1 ? args[1] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ".."));
            // The data root in Web.config is relative to the application folder.
            Directory.SetCurrentDirectory(appDir);
            app = (Application)ApplicationHost.CreateApplicationHost(typeof(Application), "/", appDir);
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            Console.WriteLine("Listening on http://127.0.0.1:" + port + "/ for " + appDir);
            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                Task.Run(() => Serve(appDir, context));
            }
        }

        private static Application app;

        private static void Serve(string appDir, HttpListenerContext context)
        {
            try
            {
                HttpListenerRequest request = context.Request;
                MemoryStream body = new MemoryStream();
                request.InputStream.CopyTo(body);
                string[] headers = request.Headers.AllKeys.SelectMany(k => new[] { k, request.Headers[k] }).ToArray();
                Response response;
                try
                {
                    response = app.Process(request.HttpMethod, request.Url.AbsolutePath, request.Url.Query.TrimStart('?'), headers, body.ToArray());
                }
                catch (AppDomainUnloadedException)
                {
                    // ASP.NET restarts the application when its files change, as IIS does.
                    app = (Application)ApplicationHost.CreateApplicationHost(typeof(Application), "/", appDir);
                    response = app.Process(request.HttpMethod, request.Url.AbsolutePath, request.Url.Query.TrimStart('?'), headers, body.ToArray());
                }
                context.Response.StatusCode = response.Status;
                for (int i = 0; i < response.Headers.Length; i += 2)
                {
                    if (response.Headers[i].Equals("Content-Length", StringComparison.OrdinalIgnoreCase)) continue;
                    if (response.Headers[i].Equals("Content-Type", StringComparison.OrdinalIgnoreCase)) context.Response.ContentType = response.Headers[i + 1];
                    else context.Response.AddHeader(response.Headers[i], response.Headers[i + 1]);
                }
                context.Response.OutputStream.Write(response.Body, 0, response.Body.Length);
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e);
                context.Response.StatusCode = 500;
            }
            context.Response.Close();
        }
    }

    [Serializable]
    public class Response
    {
        public int Status = 200;
        public string[] Headers = new string[0];
        public byte[] Body = new byte[0];
    }

    /// <summary>Lives in the application's domain and runs each request through ASP.NET.</summary>
    public class Application : MarshalByRefObject
    {
        public override object InitializeLifetimeService()
        {
            return null;
        }

        public Response Process(string verb, string path, string query, string[] headers, byte[] body)
        {
            WorkerRequest request = new WorkerRequest(verb, path, query, headers, body);
            HttpRuntime.ProcessRequest(request);
            // Unlike IIS, which can send a response while it is still being written, this host
            // keeps the whole body in memory and returns it only after EndOfRequest runs.
            request.Done.WaitOne();
            return request.Response;
        }
    }

    public class WorkerRequest : SimpleWorkerRequest
    {
        private readonly string verb;
        private readonly string path;
        private readonly string[] headers;
        private readonly byte[] body;
        private readonly List<string> responseHeaders = new List<string>();
        private readonly MemoryStream output = new MemoryStream();
        public readonly System.Threading.ManualResetEvent Done = new System.Threading.ManualResetEvent(false);
        public readonly Response Response = new Response();

        public WorkerRequest(string verb, string path, string query, string[] headers, byte[] body)
            : base(path.TrimStart('/'), query, TextWriter.Null)
        {
            this.verb = verb;
            this.path = path;
            this.headers = headers;
            this.body = body;
        }

        public override string GetHttpVerbName() { return verb; }
        public override string GetRawUrl() { return string.IsNullOrEmpty(GetQueryString()) ? path : path + "?" + GetQueryString(); }
        public override string GetRemoteAddress() { return "127.0.0.1"; }
        public override string GetLocalAddress() { return "127.0.0.1"; }
        public override byte[] GetPreloadedEntityBody() { return body; }
        public override bool IsEntireEntityBodyIsPreloaded() { return true; }

        public override string GetKnownRequestHeader(int index)
        {
            return Header(GetKnownRequestHeaderName(index));
        }

        public override string GetUnknownRequestHeader(string name)
        {
            return Header(name);
        }

        public override string[][] GetUnknownRequestHeaders()
        {
            List<string[]> unknown = new List<string[]>();
            for (int i = 0; i < headers.Length; i += 2)
            {
                if (GetKnownRequestHeaderIndex(headers[i]) < 0) unknown.Add(new[] { headers[i], headers[i + 1] });
            }
            return unknown.ToArray();
        }

        private string Header(string name)
        {
            for (int i = 0; i < headers.Length; i += 2)
            {
                if (headers[i].Equals(name, StringComparison.OrdinalIgnoreCase)) return headers[i + 1];
            }
            return null;
        }

        public override void SendStatus(int statusCode, string statusDescription) { Response.Status = statusCode; }
        public override void SendKnownResponseHeader(int index, string value) { responseHeaders.Add(GetKnownResponseHeaderName(index)); responseHeaders.Add(value); }
        public override void SendUnknownResponseHeader(string name, string value) { responseHeaders.Add(name); responseHeaders.Add(value); }
        public override void SendResponseFromMemory(byte[] data, int length) { output.Write(data, 0, length); }

        public override void SendResponseFromFile(string filename, long offset, long length)
        {
            using (FileStream file = File.OpenRead(filename))
            {
                file.Seek(offset, SeekOrigin.Begin);
                byte[] data = new byte[length < 0 ? file.Length - offset : length];
                int read = file.Read(data, 0, data.Length);
                output.Write(data, 0, read);
            }
        }

        public override void EndOfRequest()
        {
            Response.Headers = responseHeaders.ToArray();
            Response.Body = output.ToArray();
            Done.Set();
        }
    }
}
