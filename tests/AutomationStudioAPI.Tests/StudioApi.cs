/*
 * Builds one in-memory Web API host that every test shares. The static constructor deletes the
 * configured data root, copies the repository's data folder into it, registers the project's
 * routes and wraps an HttpServer in an HttpClient, so requests stay in process. The request
 * helpers block on Result to stay synchronous. Parallel tests are turned off because all of them
 * use the same root and client.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Web.Configuration;
using System.Web.Http;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace AutomationStudioAPI.Tests
{
    /// <summary>
    /// The project's own Web API registration in an in-memory server, over a fresh copy of the
    /// shipped data root (RectjsDir in App.config).
    /// </summary>
    public static class StudioApi
    {
        public static readonly string Root = WebConfigurationManager.AppSettings["RectjsDir"];
        /// <summary>
        /// Plain concatenation, so the RectjsDir setting must already end with a separator.
        /// </summary>
        public static readonly string Web = Root + "WEB/";
        /// <summary>
        /// Field initializers run before the static constructor, so Root and Repo are set before
        /// anything is deleted or copied.
        /// </summary>
        public static readonly string Repo = FindRepo();
        private static readonly HttpClient client;

        static StudioApi()
        {
            if (Directory.Exists(Root))
            {
                // Clearing first matters because File.Copy in Copy does not overwrite an existing
                // file.
                Directory.Delete(Root, true);
            }
            Copy(Path.Combine(Repo, "data"), Root);
            HttpConfiguration config = new HttpConfiguration();
            WebApiConfig.Register(config);
            // The address only gives relative URLs a base; the request goes straight into the
            // HttpServer handler.
            client = new HttpClient(new HttpServer(config)) { BaseAddress = new Uri("http://127.0.0.1/") };
        }

        public static HttpResponseMessage Get(string url)
        {
            return client.GetAsync(url).Result;
        }

        /// <summary>Posts the JSON text the way the React client does: as a form-encoded body.</summary>
        public static HttpResponseMessage PostForm(string url, string json)
        {
            return client.PostAsync(url, new StringContent(json, Encoding.UTF8, "application/x-www-form-urlencoded")).Result;
        }

        public static HttpResponseMessage Post(string url, HttpContent content)
        {
            return client.PostAsync(url, content).Result;
        }

        /// <summary>A port on 127.0.0.1 that nothing listens on now.</summary>
        public static int FreePort()
        {
            // Port 0 lets the system choose a free port, which is read back and released at once.
            System.Net.Sockets.TcpListener probe = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            probe.Start();
            int port = ((System.Net.IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        public static string Text(this HttpResponseMessage response)
        {
            return response.Content.ReadAsStringAsync().Result;
        }

        private static string FindRepo()
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            // Walks up from the test binaries to the first folder that holds data/WEB.
            while (!Directory.Exists(Path.Combine(dir, "data", "WEB")))
            {
                dir = Path.GetDirectoryName(dir.TrimEnd('/'));
            }
            return dir;
        }

        /// <summary>
        /// Copies the files of a folder, then recurses into each subfolder.
        /// </summary>
        private static void Copy(string from, string to)
        {
            Directory.CreateDirectory(to);
            foreach (string file in Directory.GetFiles(from))
            {
                File.Copy(file, Path.Combine(to, Path.GetFileName(file)));
            }
            foreach (string dir in Directory.GetDirectories(from))
            {
                Copy(dir, Path.Combine(to, Path.GetFileName(dir)));
            }
        }
    }
}
