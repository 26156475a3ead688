using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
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
    /// The program as the start command serves it: the stand-in host under Mono (MONO_IOMAP=all) on a
    /// free port, over its own copy of src/ and of the shipped data root (Data), so that nothing it
    /// writes lands in the checkout. Use it as a class fixture; Dispose kills the host.
    /// </summary>
    public sealed class StartedProgram : IDisposable
    {
        public readonly string BaseUrl;
        public readonly string Data;
        public readonly HttpClient Client;
        private readonly Process host;

        public StartedProgram()
        {
            string site = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "scratch", "program");
            if (Directory.Exists(site))
            {
                Directory.Delete(site, true);
            }
            Copy(Path.Combine(StudioApi.Repo, "src"), Path.Combine(site, "src"));
            Data = Path.Combine(site, "data") + "/";
            Copy(Path.Combine(StudioApi.Repo, "data"), Data);
            if (File.Exists("/usr/bin/chromedriver"))
            {
                File.Copy("/usr/bin/chromedriver", Data + "WEB/SeleniumDLL/chromedriver", true);
            }
            TcpListener free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            int port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            BaseUrl = "http://127.0.0.1:" + port + "/";
            string src = Path.Combine(site, "src");
            ProcessStartInfo start = new ProcessStartInfo("mono", "\"" + src + "/bin/AutomationStudioHost.exe\" " + port + " \"" + src + "\"") { UseShellExecute = false };
            start.EnvironmentVariables["MONO_IOMAP"] = "all";
            host = Process.Start(start);
            Client = new HttpClient { BaseAddress = new Uri(BaseUrl) };
            for (DateTime end = DateTime.Now.AddMinutes(2); ; Thread.Sleep(500))
            {
                if (host.HasExited || DateTime.Now > end)
                {
                    Dispose();
                    throw new InvalidOperationException("The program did not answer at " + BaseUrl);
                }
                try
                {
                    if (Client.GetAsync("api/values").Result.IsSuccessStatusCode)
                    {
                        return;
                    }
                }
                catch (AggregateException)
                {
                }
            }
        }

        public HttpResponseMessage Get(string url)
        {
            return Client.GetAsync(url).Result;
        }

        public void Dispose()
        {
            Client.Dispose();
            if (!host.HasExited)
            {
                host.Kill();
            }
            host.WaitForExit();
        }

        private static void Copy(string from, string to)
        {
            Directory.CreateDirectory(to);
            foreach (string file in Directory.GetFiles(from))
            {
                File.Copy(file, Path.Combine(to, Path.GetFileName(file)));
            }
            foreach (string dir in Directory.GetDirectories(from))
            {
                if (Path.GetFileName(dir) != "obj")
                {
                    Copy(dir, Path.Combine(to, Path.GetFileName(dir)));
                }
            }
        }
    }

    /// <summary>Issue 3: the Help page, through the program's route and area registration.</summary>
    public class HelpPageTests : IClassFixture<StartedProgram>
    {
        private readonly StartedProgram program;

        public HelpPageTests(StartedProgram program)
        {
            this.program = program;
        }

        [Fact]
        public void HelpListsGetValuesAndItsPageShowsThePath()
        {
            string list = program.Get("Help").Text();
            Match link = Regex.Match(list, "<a href=\"([^\"]+)\">GET api/values</a>", RegexOptions.IgnoreCase);
            Assert.True(link.Success, list);
            Assert.Equal("/Help/Api/GET-api-Values", link.Groups[1].Value);
            HttpResponseMessage page = program.Get(link.Groups[1].Value);
            Assert.Equal(HttpStatusCode.OK, page.StatusCode);
            Assert.Contains("<h1>GET api/Values</h1>", page.Text());
        }

        [Fact]
        public void AnUnknownApiIdIsNotFound()
        {
            Assert.Equal(HttpStatusCode.NotFound, program.Get("Help/Api/GET-api-nothing-here").StatusCode);
        }
    }

    /// <summary>Issue 4: sign-in at /Token, as WebApiConfig.Register wires it.</summary>
    public class SignInTests
    {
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
            Assert.True(ApplicationUserManager.Create().CreateAsync(new ApplicationUser { UserName = "i345token" }, "Pass.word1").Result);
            HttpResponseMessage response = AskToken("username", "i345token", "password", "Pass.word1");
            JObject token = JObject.Parse(response.Text());
            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            Assert.False(string.IsNullOrEmpty((string)token["access_token"]));
            Assert.Equal("bearer", (string)token["token_type"]);
            Assert.Equal("i345token", (string)token["userName"]);
        }

        [Fact]
        public void WrongPasswordIsInvalidGrantAndAClientIdIsNotValidated()
        {
            Assert.True(ApplicationUserManager.Create().CreateAsync(new ApplicationUser { UserName = "i345refused" }, "Pass.word1").Result);
            HttpResponseMessage wrong = AskToken("username", "i345refused", "password", "wrong");
            Assert.Equal(HttpStatusCode.BadRequest, wrong.StatusCode);
            Assert.Equal(JObject.Parse("{'error':'invalid_grant','error_description':'The user name or password is incorrect.'}"), JObject.Parse(wrong.Text()));
            HttpResponseMessage client = AskToken("username", "i345refused", "password", "Pass.word1", "client_id", "self");
            Assert.Equal(HttpStatusCode.BadRequest, client.StatusCode);
            Assert.Equal("invalid_client", (string)JObject.Parse(client.Text())["error"]);
        }

        [Fact]
        public void ChallengeAnswers401AndChallengesTheProvider()
        {
            HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Get, "http://127.0.0.1/api/values");
            HttpResponseMessage response = new ChallengeResult("Google", new ValuesController { Request = request })
                .ExecuteAsync(CancellationToken.None).Result;
            Assert.Equal(HttpStatusCode.Unauthorized, response.StatusCode);
            Assert.Equal(new[] { "Google" }, request.GetOwinContext().Authentication.ChallengedTypes);
        }
    }

    /// <summary>Issue 5: form-posted bodies and inside-folder checks on this platform.</summary>
    public class LineEndAndSeparatorTests
    {
        private static bool Succeeded(HttpResponseMessage response)
        {
            return (string)JObject.Parse(response.Text())["success"] == "True";
        }

        [Fact]
        public void FormPostedBodiesAreSavedByAlwaysCutAndBackslashCutActions()
        {
            // Always cut: the client sends its quotes as tokens.
            string script = "{\"APIComponent\":\"I345Comp\",\"relativeURL\":\"/i345\"}".Replace("\"", "audoublequotesau");
            Assert.True((bool)JObject.Parse(StudioApi.PostForm("api/apiscripts?name=I345Script", script).Text())["success"]);
            JObject saved = JObject.Parse(File.ReadAllText(StudioApi.Root + "API/APIScripts/I345Comp@I345Script.json"));
            Assert.Equal("/i345", (string)saved["relativeURL"]);

            // Cut when the text holds a backslash, which a form-posted body always does; a plain
            // JSON body is not cut. Each is kept under its test id.
            Assert.True(Succeeded(StudioApi.PostForm("api/testscript?environment=I345Env&module=I345Form&testId=TC01", "{\"1\":{\"User\":\"form\"}}")));
            Assert.True(Succeeded(StudioApi.Post("api/testscript?environment=I345Env&module=I345Form&testId=TC02",
                new StringContent("{\"1\":{\"User\":\"plain\"}}", Encoding.UTF8, "application/json"))));
            Assert.Equal(JObject.Parse("{'TC01':[{'1':{'User':'form'}}],'TC02':[{'1':{'User':'plain'}}]}"),
                JObject.Parse(File.ReadAllText(StudioApi.Web + "TestData/TestCaseData/I345Env/I345Form.json")));
        }

        [Fact]
        public void APathOutsideTheDataRootIsRefusedAndOneInsideIsAccepted()
        {
            string data = "{\"1\":{\"User\":\"i345\"}}";
            Assert.False(Succeeded(StudioApi.PostForm("api/testscript?environment=I345Env&module=..%5C..%5C..%5CI345Out&testId=TC01", data)));
            Assert.False(File.Exists(StudioApi.Web + "I345Out.json"));
            Assert.True(Succeeded(StudioApi.PostForm("api/testscript?environment=I345Env&module=I345Mod&testId=TC01", data)));
            Assert.True(File.Exists(StudioApi.Web + "TestData/TestCaseData/I345Env/I345Mod.json"));
        }
    }
}
