/*
 * Tests saving, listing, renaming and running API test scripts and global scripts against a small
 * HttpListener target in this process. The target starts once per class load and echoes each
 * request's method and raw URL along with a fixed token. Before every test, the constructor
 * registers environment ApiT, whose API name Tgt maps to that target, so saved scripts can name
 * "Tgt" instead of a URL. Most bodies go through Client, which swaps JSON punctuation for au..au
 * tokens the way the studio client does. Ok requires both a success status and a body without
 * "success":false.
 */
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using Newtonsoft.Json.Linq;
using Xunit;

namespace AutomationStudioAPI.Tests
{
    /// <summary>
    /// API test scripts and global scripts. The scripts call a small target API on
    /// 127.0.0.1 started here; it answers every request with its method, path and a token.
    /// </summary>
    public class ApiScriptTests
    {
        /// <summary>
        /// Static, so one listener on one free port serves every test in the class.
        /// </summary>
        private static readonly string Target = StartTarget();

        public ApiScriptTests()
        {
            // xUnit builds a new instance for each test, so ApiT is re-registered each time,
            // including after EnvironmentsAreConfigured rewrites the environment section.
            Ok(StudioApi.PostForm("api/apiconfig?env=ApiT", "{\"Tgt\":\"" + Target + "\"}"));
        }

        [Fact]
        public void EnvironmentsAreConfiguredReadBackAndDeleted()
        {
            // Sections 0 to 4 are read back as EXECUTIONSETUP, ENVIRONMENTSETUP, HTTPHEADER,
            // REPORTINGSETUP and EMAILSETUP.
            Ok(StudioApi.PostForm("api/apiconfig/0", "{\"DefaultEnvironment\":\"ApiT\",\"DashboardHistoryCount\":\"3\",\"DashboardTotalDayCount\":\"9\"}"));
            Ok(StudioApi.PostForm("api/apiconfig/1", "{\"ApiT\":{\"Tgt\":\"" + Target + "\"},\"ApiGone\":{\"Tgt\":\"x\"}}"));
            Ok(StudioApi.PostForm("api/apiconfig/2", "{\"Accept\":\"application/json\"}"));
            Ok(StudioApi.PostForm("api/apiconfig/3", "{\"ReportingHeaderName\":\"Api\\\\Team\",\"HeaderColorCode\":\"#1\",\"SubHeaderColorCode\":\"#2\"}"));
            Ok(StudioApi.PostForm("api/apiconfig/4", "{\"SenderEmail\":\"a@b.c\",\"SenderPassword\":\"p\",\"ReceiverEmail\":\"d@e.f\"}"));
            JObject config = JObject.Parse(StudioApi.Get("api/apiconfig").Text());
            Assert.Equal("9", (string)config["EXECUTIONSETUP"]["DashboardTotalDayCount"]);
            Assert.Equal(Target, (string)config["ENVIRONMENTSETUP"]["ApiT"]["Tgt"]);
            Assert.Equal("application/json", (string)config["HTTPHEADER"]["Accept"]);
            Assert.Equal("#2", (string)config["REPORTINGSETUP"]["SubHeaderColorCode"]);
            Assert.Equal("Api\\Team", (string)config["REPORTINGSETUP"]["ReportingHeaderName"]);
            Assert.Equal("d@e.f", (string)config["EMAILSETUP"]["ReceiverEmail"]);

            Ok(StudioApi.Get("api/apiconfig?env=ApiGone"));
            config = JObject.Parse(StudioApi.Get("api/apiconfig").Text());
            Assert.Null(config["ENVIRONMENTSETUP"]["ApiGone"]);
            Assert.NotNull(config["ENVIRONMENTSETUP"]["ApiT"]);
        }

        [Fact]
        public void ScriptsAreSavedListedReadAndRenamed()
        {
            Ok(SaveScript("ApiSComp", "ApiSOne", "one", "GET", "{}", "{}"));
            Ok(SaveScript("ApiSComp", "ApiSTmp", "tmp", "GET", "{}", "{}"));
            Assert.Equal("ApiSComp", (string)Json("api/apiscripts")["ApiSComp"]);
            Assert.True((bool)Json("api/apiscripts?Name=ApiSOne")["success"]);
            Assert.False((bool)Json("api/apiscripts?Name=ApiSNone")["success"]);
            Assert.Equal("ApiSComp", (string)Json("api/Updateapiscripts")["ApiSComp"]);
            // Two scripts were saved into ApiSComp, so the listing holds two entries.
            Assert.Equal(2, Json("api/Updateapiscripts?componentname=ApiSComp").Count);
            Assert.Equal("one", (string)Json("api/Updateapiscripts?componentname=ApiSComp&apiname=ApiSOne")["relativeURL"]);

            // The script is renamed (0), then the component is renamed (1), then one script is
            // moved to a new component (2). Each step refers to the names left by the step before.
            Ok(Client("api/Updateapiscripts/0", "{\"scriptType\":\"ApiSComp\",\"APIName\":\"ApiSTmp\",\"NewAPIName\":\"ApiSTwo\"}"));
            Ok(Client("api/Updateapiscripts/1", "{\"APIComponentName\":\"ApiSComp\",\"NewAPIComponentName\":\"ApiSNew\"}"));
            Ok(Client("api/Updateapiscripts/2", "{\"APIComponentName\":\"ApiSNew\",\"APIName\":\"ApiSTwo\",\"NewAPIComponentName\":\"ApiSOther\"}"));
            Same(new JObject { ["ApiSOne"] = "ApiSOne" }, Json("api/Updateapiscripts?componentname=ApiSNew"));
            Assert.Equal("tmp", (string)Json("api/Updateapiscripts?componentname=ApiSOther&apiname=ApiSTwo")["relativeURL"]);
            // After the component rename and the move, nothing is left under the old component
            // name.
            Assert.Empty(Json("api/Updateapiscripts?componentname=ApiSComp"));
        }

        [Fact]
        public void RunReportsPassAndFailAndUsesASavedPostVariable()
        {
            // The post variable tk reads the token field of the response body, which the target
            // always sets to t0k.
            Ok(SaveScript("ApiR", "ApiROne", "give", "GET", "{\"ResponseCode\":\"200\",\"ResponseText\":\"t0k\"}", "{\"tk\":\"responsebody[token]\"}"));
            // ${{ApiROne.tk}} is replaced by the value saved when ApiROne ran, so this script
            // depends on running after it in the same execution.
            Ok(SaveScript("ApiR", "ApiRTwo", "use/${{ApiROne.tk}}", "GET", "{\"ResponseText\":\"/use/t0k\"}", "{}"));
            // The target answers 200 to everything, so an assertion expecting 404 must fail.
            Ok(SaveScript("ApiR", "ApiRBad", "give", "GET", "{\"ResponseCode\":\"404\"}", "{}"));

            // Keys give the run order, and each value is component@script.
            JObject report = JObject.Parse(Client("api/apiexecution?env=ApiT", "{\"0\":\"ApiR@ApiROne\",\"1\":\"ApiR@ApiRTwo\",\"2\":\"ApiR@ApiRBad\"}").Text());
            Same(new JObject { ["ApiROne"] = "PASS", ["ApiRTwo"] = "PASS", ["ApiRBad"] = "FAIL" }, report);
            Same(new JObject { ["tk"] = "t0k" }, Json("api/apipregbscripts?name=ApiROne&env=ApiT"));

            JObject raw = Json("api/apipregbscripts?name=ApiRTwo&env=ApiT&execution=true");
            Assert.True((bool)raw["success"]);
            Assert.Equal("200", (string)raw["1"]["ResponseCode"]);
            // The final URI is the target prefix (ending in a slash) plus the relative URL with
            // t0k substituted.
            Assert.Equal(Target + "use/t0k", (string)raw["1"]["URI"]);
        }

        [Fact]
        public void GlobalScriptsAreSavedCheckedListedAndTried()
        {
            Ok(Client("api/apigbscripts?name=ApiGlob", "{\"API\":\"Tgt\",\"relativeURL\":\"g\",\"HttpMethod\":\"GET\",\"HttpHeader\":{},\"Body\":{\"1\":{}},\"PostVariable\":{\"1\":{\"gt\":\"responsebody[token]\"}}}"));
            Assert.True((bool)Json("api/apigbscripts?name=ApiGlob")["output"]);
            Assert.False((bool)Json("api/apigbscripts?name=ApiNoGlob")["output"]);
            Assert.Contains("\"ApiGlob\"", Json("api/apigbscripts")["Global"].ToString());
            // Global scripts are kept apart and do not appear as a component in the normal script
            // list.
            Assert.Null(Json("api/apiscripts")["Global"]);

            // Route 0 sends the request straight to a full URL, with no saved script involved.
            JObject tried = JObject.Parse(Client("api/apigbscripts/0?env=ApiT", "{\"API\":\"" + Target + "try\",\"HttpMethod\":\"PATCH\",\"HttpHeader\":{},\"Body\":{}}").Text());
            Assert.Equal("200", (string)tried["ResponseCode"]);
            Assert.True((bool)tried["success"]);
            Assert.Equal("PATCH", (string)JObject.Parse((string)tried["ResponseBody"])["method"]);
            // The cookie comes from the header the target adds to every response.
            Assert.Equal("s=1; path=/", (string)tried["ResponseHeader"]["Set-Cookie"]);
        }

        [Fact]
        public void UnknownEnvironmentOrScriptIsAnErrorAndALowerCaseMethodFails()
        {
            Ok(SaveScript("ApiE", "ApiELow", "give", "get", "{\"ResponseCode\":\"200\"}", "{}"));
            // An unknown environment and an unknown script both end in a 500 status rather than a
            // FAIL entry.
            Assert.Equal(HttpStatusCode.InternalServerError, Client("api/apiexecution?env=ApiNoEnv", "{\"0\":\"ApiE@ApiELow\"}").StatusCode);
            Assert.Equal(HttpStatusCode.InternalServerError, Client("api/apiexecution?env=ApiT", "{\"0\":\"ApiE@ApiENone\"}").StatusCode);
            Assert.False((bool)Json("api/apipregbscripts?name=ApiENone&env=ApiT&execution=true")["success"]);

            Assert.Equal("FAIL", (string)JObject.Parse(Client("api/apiexecution?env=ApiT", "{\"0\":\"ApiE@ApiELow\"}").Text())["ApiELow"]);
            // This script has no PostVariable block, and its 404 assertion still makes it FAIL.
            Ok(Client("api/apiscripts?name=ApiENoVar", "{\"APIComponent\":\"ApiE\",\"API\":\"Tgt\",\"relativeURL\":\"give\",\"HttpMethod\":\"GET\",\"HttpHeader\":{},\"Body\":{\"1\":{}},\"Assertion\":{\"1\":{\"ResponseCode\":\"404\"}}}"));
            Assert.Equal("FAIL", (string)JObject.Parse(Client("api/apiexecution?env=ApiT", "{\"0\":\"ApiE@ApiENoVar\"}").Text())["ApiENoVar"]);
            JObject tried = JObject.Parse(Client("api/apigbscripts/0?env=ApiT", "{\"API\":\"" + Target + "\",\"HttpMethod\":\"get\",\"HttpHeader\":{},\"Body\":{}}").Text());
            // Sent directly, a lower-case method yields no ResponseCode.
            Assert.Null(tried["ResponseCode"]);
        }

        /// <summary>
        /// assertion and postVariable are raw JSON objects, each placed under key "1" of its block.
        /// </summary>
        private static System.Net.Http.HttpResponseMessage SaveScript(string comp, string name, string url, string method, string assertion, string postVariable)
        {
            return Client("api/apiscripts?name=" + name, "{\"APIComponent\":\"" + comp + "\",\"API\":\"Tgt\",\"relativeURL\":\"" + url + "\",\"HttpMethod\":\"" + method
                + "\",\"HttpHeader\":{},\"Body\":{\"1\":{}},\"Assertion\":{\"1\":" + assertion + "},\"PostVariable\":{\"1\":" + postVariable + "}}");
        }

        /// <summary>Posts as the client does where the action always cuts: characters that form encoding eats as au..au tokens.</summary>
        private static System.Net.Http.HttpResponseMessage Client(string url, string json)
        {
            // Every token is made only of letters, so no later Replace can alter a token that an
            // earlier one inserted.
            json = json.Replace("\"", "audoublequotesau").Replace("{", "aucurlyopenbracketau").Replace("}", "aucurlyclosebracketau").Replace(":", "aucolumnsignau")
                .Replace("[", "aubigopenbracketau").Replace("]", "aubigclosebracketau").Replace("=", "auequalsignau").Replace("+", "auplussignau");
            return StudioApi.PostForm(url, json);
        }

        private static JObject Json(string url)
        {
            return JObject.Parse(StudioApi.Get(url).Text());
        }

        private static void Same(JToken expected, JToken actual)
        {
            // On failure, the actual JSON is shown as the message.
            Assert.True(JToken.DeepEquals(expected, actual), actual.ToString());
        }

        private static void Ok(System.Net.Http.HttpResponseMessage response)
        {
            string text = response.Text();
            // The text check matches the compact form "success":false, with no space after the
            // colon.
            Assert.True(response.IsSuccessStatusCode && !text.Contains("\"success\":false"), text);
        }

        private static string StartTarget()
        {
            string prefix = "http://127.0.0.1:" + StudioApi.FreePort() + "/";
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add(prefix);
            listener.Start();
            // As a background thread it does not keep the test process alive after the run.
            new Thread(() =>
            {
                while (true)
                {
                    HttpListenerContext c = listener.GetContext();
                    // The request body is read to the end and discarded before the response is
                    // written.
                    new StreamReader(c.Request.InputStream).ReadToEnd();
                    c.Response.ContentType = "application/json; charset=utf-8";
                    c.Response.AddHeader("Set-Cookie", "s=1; path=/");
                    // The echoed path and method let tests see which URL and verb the studio
                    // actually sent.
                    byte[] body = Encoding.UTF8.GetBytes(new JObject { ["token"] = "t0k", ["path"] = c.Request.RawUrl, ["method"] = c.Request.HttpMethod }.ToString());
                    c.Response.OutputStream.Write(body, 0, body.Length);
                    c.Response.Close();
                }
            }) { IsBackground = true }.Start();
            return prefix;
        }
    }
}
