/*
 * Tests the program as it is hosted and wired. StartedProgram launches the start script on a free
 * port and waits for api/values to answer. On disposal it kills the program and rolls data/ back
 * to a byte snapshot taken when it started. HelpPageTests shares one StartedProgram through an
 * xunit class fixture to walk the Help page routes. SignInTests asks /Token for bearer tokens for
 * users it creates. LineEndAndSeparatorTests posts form-encoded bodies, checks how they land on
 * disk, and checks that a module path escaping the data root is refused.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using AutomationStudioAPI.Controllers;
using AutomationStudioAPI.Models;
using AutomationStudioAPI.Results;
using Newtonsoft.Json.Linq;
using Xunit;

namespace AutomationStudioAPI.Tests
{
    /// <summary>
    /// The program run by its start command (`./start PORT`) on the checkout's own data root; on
    /// dispose it is stopped and data/ is put back as it was (files added removed, files changed restored).
    /// </summary>
    public sealed class StartedProgram : IDisposable
    {
        /// <summary>
        /// Base URL ending in /api/: Send appends routes to it, and Get strips the api/ part.
        /// </summary>
        public readonly string Api;
        /// <summary>
        /// Checkout data root; the constructor snapshots it and Dispose restores it.
        /// </summary>
        public readonly string Data = StudioApi.Repo + "/data/";
        private readonly Process process;
        /// <summary>
        /// Full path to the bytes of every file under data/ at start, held in memory so Dispose can
        /// rewrite changed or deleted files exactly.
        /// </summary>
        private readonly Dictionary<string, byte[]> files;
        /// <summary>
        /// Folders that existed at start; Dispose deletes any other folder.
        /// </summary>
        private readonly HashSet<string> folders;
        /// <summary>
        /// Five-minute timeout, so long calls such as a whole suite run sent through Send finish
        /// within one request.
        /// </summary>
        private readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromMinutes(5) };

        public StartedProgram()
        {
            int port = StudioApi.FreePort();
            // The snapshot is taken before the program starts, so anything it writes while
            // starting counts as added and is removed on dispose.
            files = Directory.GetFiles(Data, "*", SearchOption.AllDirectories).ToDictionary(f => f, File.ReadAllBytes);
            folders = new HashSet<string>(Directory.GetDirectories(Data, "*", SearchOption.AllDirectories));
            Api = "http://127.0.0.1:" + port + "/api/";
            // Runs the repository's start script from the repository folder, with the port as its
            // only argument.
            process = Process.Start(new ProcessStartInfo(StudioApi.Repo + "/start", port.ToString())
            {
                UseShellExecute = false, WorkingDirectory = StudioApi.Repo,
                RedirectStandardOutput = true, RedirectStandardError = true
            });
            // Output is redirected and drained asynchronously into empty handlers, so the child
            // never blocks on a full pipe.
            process.OutputDataReceived += (s, e) => { };
            process.ErrorDataReceived += (s, e) => { };
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();
            // Polls api/values up to 120 times, two seconds apart (about four minutes). Connection
            // errors are swallowed while the server is still coming up.
            for (int i = 0; i < 120; i++)
            {
                try
                {
                    if (client.GetAsync(Api + "values").Result.IsSuccessStatusCode)
                    {
                        return;
                    }
                }
                catch (Exception)
                {
                }
                // Fails at once if the start script has exited, instead of waiting out the
                // remaining polls.
                Assert.False(process.HasExited, "start ended");
                Thread.Sleep(2000);
            }
        }

        public HttpResponseMessage Get(string url)
        {
            return client.GetAsync(Api.Substring(0, Api.Length - 4) + url.TrimStart('/')).Result;
        }

        /// <summary>GETs, or with JSON text POSTs it as the React client does (a form-encoded body).</summary>
        public string Send(string url, string json = null)
        {
            // A null body means GET; any body, even an empty one, makes a POST.
            HttpRequestMessage request = new HttpRequestMessage(json == null ? HttpMethod.Get : HttpMethod.Post, Api + url);
            if (json != null)
            {
                // The JSON text goes unencoded; only the content type says form.
                request.Content = new StringContent(json, Encoding.UTF8, "application/x-www-form-urlencoded");
            }
            // Returns the body whatever the status code, so callers judge by the JSON success
            // field.
            return client.SendAsync(request).Result.Content.ReadAsStringAsync().Result;
        }

        public void Dispose()
        {
            // The program is stopped first so it cannot write while data/ is being restored.
            process.Kill();
            process.WaitForExit(10000);
            foreach (string f in Directory.GetFiles(Data, "*", SearchOption.AllDirectories))
            {
                if (!files.ContainsKey(f))
                {
                    File.Delete(f);
                }
            }
            // Deepest (longest) paths first, so a new child folder is deleted before its new
            // parent.
            foreach (string d in Directory.GetDirectories(Data, "*", SearchOption.AllDirectories).OrderByDescending(d => d.Length))
            {
                if (!folders.Contains(d))
                {
                    Directory.Delete(d, true);
                }
            }
            // Rewrites every snapshot file that is now gone or whose bytes differ.
            foreach (var f in files.Where(f => !File.Exists(f.Key) || !File.ReadAllBytes(f.Key).SequenceEqual(f.Value)))
            {
                File.WriteAllBytes(f.Key, f.Value);
            }
        }
    }

    /// <summary>The Help page, through the program's route and area registration.</summary>
    public class HelpPageTests : IClassFixture<StartedProgram>
    {
        /// <summary>
        /// One StartedProgram, created once through IClassFixture, serves both facts in this class.
        /// </summary>
        private readonly StartedProgram program;

        public HelpPageTests(StartedProgram program)
        {
            this.program = program;
        }

        [Fact]
        public void HelpListsGetValuesAndItsPageShowsThePath()
        {
            string list = program.Get("Help").Text();
            // Matched case-insensitively, because the link text and route use different casing
            // (api/values vs api/Values).
            Match link = Regex.Match(list, "<a href=\"([^\"]+)\">GET api/values</a>", RegexOptions.IgnoreCase);
            Assert.True(link.Success, list);
            // The link target encodes the route with dashes and the controller name's casing.
            Assert.Equal("/Help/Api/GET-api-Values", link.Groups[1].Value);
            HttpResponseMessage page = program.Get(link.Groups[1].Value);
            Assert.Equal(HttpStatusCode.OK, page.StatusCode);
            Assert.Contains("<h1>GET api/Values</h1>", page.Text());
        }

        [Fact]
        public void AnUnknownApiIdIsNotFound()
        {
            // An id that names no API gives 404.
            Assert.Equal(HttpStatusCode.NotFound, program.Get("Help/Api/GET-api-nothing-here").StatusCode);
        }
    }

    /// <summary>Sign-in at /Token, as WebApiConfig.Register wires it.</summary>
    public class SignInTests
    {
        /// <summary>
        /// Arguments are name,value pairs added after grant_type=password. Example:
        /// ("username","a","password","b") gives three fields. An odd count would read past the
        /// end.
        /// </summary>
        private static HttpResponseMessage AskToken(params string[] form)
        {
            Dictionary<string, string> fields = new Dictionary<string, string> { { "grant_type", "password" } };
            for (int i = 0; i < form.Length; i += 2)
            {
                fields[form[i]] = form[i + 1];
            }
            return StudioApi.Post("Token", new FormUrlEncodedContent(fields));
        }

        [Fact]
        public void TokenForAStoredUserIsABearerTokenWithTheUserName()
        {
            // The user is created in this test process through ApplicationUserManager, so the HTTP
            // endpoint must see the same user store.
            Assert.True(ApplicationUserManager.Create().CreateAsync(new ApplicationUser { UserName = "plattoken" }, "Pass.word1").Result);
            HttpResponseMessage response = AskToken("username", "plattoken", "password", "Pass.word1");
            JObject token = JObject.Parse(response.Text());
            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            // A non-empty access token of type bearer, with the user's name echoed back.
            Assert.False(string.IsNullOrEmpty((string)token["access_token"]));
            Assert.Equal("bearer", (string)token["token_type"]);
            Assert.Equal("plattoken", (string)token["userName"]);
        }

        [Fact]
        public void WrongPasswordIsInvalidGrantAndAClientIdIsNotValidated()
        {
            // A user name distinct from the other fact's, so creating it does not clash.
            Assert.True(ApplicationUserManager.Create().CreateAsync(new ApplicationUser { UserName = "platrefused" }, "Pass.word1").Result);
            HttpResponseMessage wrong = AskToken("username", "platrefused", "password", "wrong");
            Assert.Equal(HttpStatusCode.BadRequest, wrong.StatusCode);
            // The whole error object is compared, so an extra field or changed wording fails.
            Assert.Equal(JObject.Parse("{'error':'invalid_grant','error_description':'The user name or password is incorrect.'}"), JObject.Parse(wrong.Text()));
            // The right password plus a client_id still fails with invalid_client.
            HttpResponseMessage client = AskToken("username", "platrefused", "password", "Pass.word1", "client_id", "self");
            Assert.Equal(HttpStatusCode.BadRequest, client.StatusCode);
            Assert.Equal("invalid_client", (string)JObject.Parse(client.Text())["error"]);
        }

        [Fact]
        public void ChallengeAnswers401AndChallengesTheProvider()
        {
            // An absolute URI is enough; the result runs in-process and contacts no server.
            HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Get, "http://127.0.0.1/api/values");
            HttpResponseMessage response = new ChallengeResult("Google", new ValuesController { Request = request })
                .ExecuteAsync(CancellationToken.None).Result;
            Assert.Equal(HttpStatusCode.Unauthorized, response.StatusCode);
            // The OWIN authentication manager of the request records the provider name passed to
            // ChallengeResult.
            Assert.Equal(new[] { "Google" }, request.GetOwinContext().Authentication.ChallengedTypes);
        }
    }

    /// <summary>Form-posted bodies and inside-folder checks on this platform.</summary>
    public class LineEndAndSeparatorTests
    {
        /// <summary>
        /// Compares the success token as a string, so a JSON true and the text True both count.
        /// </summary>
        private static bool Succeeded(HttpResponseMessage response)
        {
            return (string)JObject.Parse(response.Text())["success"] == "True";
        }

        [Fact]
        public void FormPostedBodiesAreSavedByAlwaysCutAndBackslashCutActions()
        {
            // Always cut: the client sends its quotes as tokens.
            string script = "{\"APIComponent\":\"PlatComp\",\"relativeURL\":\"/plat\"}".Replace("\"", "audoublequotesau");
            // Every quote in the body has become the token, so the body parses only if the
            // endpoint turns tokens back into quotes.
            Assert.True((bool)JObject.Parse(StudioApi.PostForm("api/apiscripts?name=PlatScript", script).Text())["success"]);
            // Saved under API/APIScripts as the component name, an @, and the script name.
            JObject saved = JObject.Parse(File.ReadAllText(StudioApi.Root + "API/APIScripts/PlatComp@PlatScript.json"));
            Assert.Equal("/plat", (string)saved["relativeURL"]);

            // Cut when the text holds a backslash, which a form-posted body always does; a plain
            // JSON body is not cut. Each is kept under its test id.
            Assert.True(Succeeded(StudioApi.PostForm("api/testscript?environment=PlatEnv&module=PlatForm&testId=TC01", "{\"1\":{\"User\":\"form\"}}")));
            // The same endpoint with an application/json body; both rows share one module file,
            // each list keyed by its test id.
            Assert.True(Succeeded(StudioApi.Post("api/testscript?environment=PlatEnv&module=PlatForm&testId=TC02",
                new StringContent("{\"1\":{\"User\":\"plain\"}}", Encoding.UTF8, "application/json"))));
            Assert.Equal(JObject.Parse("{'TC01':[{'1':{'User':'form'}}],'TC02':[{'1':{'User':'plain'}}]}"),
                JObject.Parse(File.ReadAllText(StudioApi.Web + "TestData/TestCaseData/PlatEnv/PlatForm.json")));

            // A backslash in a posted value is kept, in test data and in steps.
            Assert.True(Succeeded(StudioApi.PostForm("api/testscript?environment=PlatEnv&module=PlatForm&testId=TC03", "{\"1\":{\"Dir\":\"C:\\\\plat\"}}")));
            // The file holds the backslash still JSON-escaped, so the stored value kept its single
            // backslash.
            Assert.Contains("C:\\\\plat", File.ReadAllText(StudioApi.Web + "TestData/TestCaseData/PlatEnv/PlatForm.json"));
            // The same check for a step saved as a test case, stored under
            // Modules/module/testId/name.json.
            Assert.True(Succeeded(StudioApi.PostForm("api/testscript?module=PlatForm&testId=TC01&testcasename=Dir&test=1", "{\"1\":{\"value\":\"C:\\\\plat\"}}")));
            Assert.Contains("C:\\\\plat", File.ReadAllText(StudioApi.Web + "Modules/PlatForm/TC01/Dir.json"));
        }

        [Fact]
        public void APathOutsideTheDataRootIsRefusedAndOneInsideIsAccepted()
        {
            string data = "{\"1\":{\"User\":\"plat\"}}";
            // %5C is a URL-encoded backslash, so the module climbs three folders with Windows
            // separators. The call must fail and write nothing there.
            Assert.False(Succeeded(StudioApi.PostForm("api/testscript?environment=PlatEnv&module=..%5C..%5C..%5CPlatOut&testId=TC01", data)));
            Assert.False(File.Exists(StudioApi.Web + "PlatOut.json"));
            // A plain module name lands in the environment's test-data folder.
            Assert.True(Succeeded(StudioApi.PostForm("api/testscript?environment=PlatEnv&module=PlatMod&testId=TC01", data)));
            Assert.True(File.Exists(StudioApi.Web + "TestData/TestCaseData/PlatEnv/PlatMod.json"));
        }
    }
}
