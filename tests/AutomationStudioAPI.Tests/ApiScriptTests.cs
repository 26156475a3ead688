using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using Newtonsoft.Json.Linq;
using Xunit;

namespace AutomationStudioAPI.Tests
{
    /// <summary>
    /// Jobs 16 and 17: API test scripts and global scripts. The scripts call a small target API on
    /// 127.0.0.1 started here; it answers every request with its method, path and a token.
    /// </summary>
    public class ApiScriptTests
    {
        private static readonly string Target = StartTarget();

        public ApiScriptTests()
        {
            Ok(StudioApi.PostForm("api/apiconfig?env=I9T", "{\"Tgt\":\"" + Target + "\"}"));
        }

        [Fact]
        public void EnvironmentsAreConfiguredReadBackAndDeleted()
        {
            Ok(StudioApi.PostForm("api/apiconfig/0", "{\"DefaultEnvironment\":\"I9T\",\"DashboardHistoryCount\":\"3\",\"DashboardTotalDayCount\":\"9\"}"));
            Ok(StudioApi.PostForm("api/apiconfig/1", "{\"I9T\":{\"Tgt\":\"" + Target + "\"},\"I9Gone\":{\"Tgt\":\"x\"}}"));
            Ok(StudioApi.PostForm("api/apiconfig/2", "{\"Accept\":\"application/json\"}"));
            Ok(StudioApi.PostForm("api/apiconfig/3", "{\"ReportingHeaderName\":\"I9\\\\Team\",\"HeaderColorCode\":\"#1\",\"SubHeaderColorCode\":\"#2\"}"));
            Ok(StudioApi.PostForm("api/apiconfig/4", "{\"SenderEmail\":\"a@b.c\",\"SenderPassword\":\"p\",\"ReceiverEmail\":\"d@e.f\"}"));
            JObject config = JObject.Parse(StudioApi.Get("api/apiconfig").Text());
            Assert.Equal("9", (string)config["EXECUTIONSETUP"]["DashboardTotalDayCount"]);
            Assert.Equal(Target, (string)config["ENVIRONMENTSETUP"]["I9T"]["Tgt"]);
            Assert.Equal("application/json", (string)config["HTTPHEADER"]["Accept"]);
            Assert.Equal("#2", (string)config["REPORTINGSETUP"]["SubHeaderColorCode"]);
            Assert.Equal("I9\\Team", (string)config["REPORTINGSETUP"]["ReportingHeaderName"]);
            Assert.Equal("d@e.f", (string)config["EMAILSETUP"]["ReceiverEmail"]);

            Ok(StudioApi.Get("api/apiconfig?env=I9Gone"));
            config = JObject.Parse(StudioApi.Get("api/apiconfig").Text());
            Assert.Null(config["ENVIRONMENTSETUP"]["I9Gone"]);
            Assert.NotNull(config["ENVIRONMENTSETUP"]["I9T"]);
        }

        [Fact]
        public void ScriptsAreSavedListedReadAndRenamed()
        {
            Ok(SaveScript("I9SComp", "I9SOne", "one", "GET", "{}", "{}"));
            Ok(SaveScript("I9SComp", "I9STmp", "tmp", "GET", "{}", "{}"));
            Assert.Equal("I9SComp", (string)Json("api/apiscripts")["I9SComp"]);
            Assert.True((bool)Json("api/apiscripts?Name=I9SOne")["success"]);
            Assert.False((bool)Json("api/apiscripts?Name=I9SNone")["success"]);
            Assert.Equal("I9SComp", (string)Json("api/Updateapiscripts")["I9SComp"]);
            Assert.Equal(2, Json("api/Updateapiscripts?componentname=I9SComp").Count);
            Assert.Equal("one", (string)Json("api/Updateapiscripts?componentname=I9SComp&apiname=I9SOne")["relativeURL"]);

            Ok(Client("api/Updateapiscripts/0", "{\"scriptType\":\"I9SComp\",\"APIName\":\"I9STmp\",\"NewAPIName\":\"I9STwo\"}"));
            Ok(Client("api/Updateapiscripts/1", "{\"APIComponentName\":\"I9SComp\",\"NewAPIComponentName\":\"I9SNew\"}"));
            Ok(Client("api/Updateapiscripts/2", "{\"APIComponentName\":\"I9SNew\",\"APIName\":\"I9STwo\",\"NewAPIComponentName\":\"I9SOther\"}"));
            Same(new JObject { ["I9SOne"] = "I9SOne" }, Json("api/Updateapiscripts?componentname=I9SNew"));
            Assert.Equal("tmp", (string)Json("api/Updateapiscripts?componentname=I9SOther&apiname=I9STwo")["relativeURL"]);
            Assert.Empty(Json("api/Updateapiscripts?componentname=I9SComp"));
        }

        [Fact]
        public void RunReportsPassAndFailAndUsesASavedPostVariable()
        {
            Ok(SaveScript("I9R", "I9ROne", "give", "GET", "{\"ResponseCode\":\"200\",\"ResponseText\":\"t0k\"}", "{\"tk\":\"responsebody[token]\"}"));
            Ok(SaveScript("I9R", "I9RTwo", "use/${{I9ROne.tk}}", "GET", "{\"ResponseText\":\"/use/t0k\"}", "{}"));
            Ok(SaveScript("I9R", "I9RBad", "give", "GET", "{\"ResponseCode\":\"404\"}", "{}"));

            JObject report = JObject.Parse(Client("api/apiexecution?env=I9T", "{\"0\":\"I9R@I9ROne\",\"1\":\"I9R@I9RTwo\",\"2\":\"I9R@I9RBad\"}").Text());
            Same(new JObject { ["I9ROne"] = "PASS", ["I9RTwo"] = "PASS", ["I9RBad"] = "FAIL" }, report);
            Same(new JObject { ["tk"] = "t0k" }, Json("api/apipregbscripts?name=I9ROne&env=I9T"));

            JObject raw = Json("api/apipregbscripts?name=I9RTwo&env=I9T&execution=true");
            Assert.True((bool)raw["success"]);
            Assert.Equal("200", (string)raw["1"]["ResponseCode"]);
            Assert.Equal(Target + "use/t0k", (string)raw["1"]["URI"]);
        }

        [Fact]
        public void GlobalScriptsAreSavedCheckedListedAndTried()
        {
            Ok(Client("api/apigbscripts?name=I9Glob", "{\"API\":\"Tgt\",\"relativeURL\":\"g\",\"HttpMethod\":\"GET\",\"HttpHeader\":{},\"Body\":{\"1\":{}},\"PostVariable\":{\"1\":{\"gt\":\"responsebody[token]\"}}}"));
            Assert.True((bool)Json("api/apigbscripts?name=I9Glob")["output"]);
            Assert.False((bool)Json("api/apigbscripts?name=I9NoGlob")["output"]);
            Assert.Contains("\"I9Glob\"", Json("api/apigbscripts")["Global"].ToString());
            Assert.Null(Json("api/apiscripts")["Global"]);

            JObject tried = JObject.Parse(Client("api/apigbscripts/0?env=I9T", "{\"API\":\"" + Target + "try\",\"HttpMethod\":\"PATCH\",\"HttpHeader\":{},\"Body\":{}}").Text());
            Assert.Equal("200", (string)tried["ResponseCode"]);
            Assert.True((bool)tried["success"]);
            Assert.Equal("PATCH", (string)JObject.Parse((string)tried["ResponseBody"])["method"]);
            Assert.Equal("s=1; path=/", (string)tried["ResponseHeader"]["Set-Cookie"]);
        }

        [Fact]
        public void UnknownEnvironmentOrScriptIsAnErrorAndALowerCaseMethodFails()
        {
            Ok(SaveScript("I9E", "I9ELow", "give", "get", "{\"ResponseCode\":\"200\"}", "{}"));
            Assert.Equal(HttpStatusCode.InternalServerError, Client("api/apiexecution?env=I9NoEnv", "{\"0\":\"I9E@I9ELow\"}").StatusCode);
            Assert.Equal(HttpStatusCode.InternalServerError, Client("api/apiexecution?env=I9T", "{\"0\":\"I9E@I9ENone\"}").StatusCode);
            Assert.False((bool)Json("api/apipregbscripts?name=I9ENone&env=I9T&execution=true")["success"]);

            Assert.Equal("FAIL", (string)JObject.Parse(Client("api/apiexecution?env=I9T", "{\"0\":\"I9E@I9ELow\"}").Text())["I9ELow"]);
            Ok(Client("api/apiscripts?name=I9ENoVar", "{\"APIComponent\":\"I9E\",\"API\":\"Tgt\",\"relativeURL\":\"give\",\"HttpMethod\":\"GET\",\"HttpHeader\":{},\"Body\":{\"1\":{}},\"Assertion\":{\"1\":{\"ResponseCode\":\"404\"}}}"));
            Assert.Equal("FAIL", (string)JObject.Parse(Client("api/apiexecution?env=I9T", "{\"0\":\"I9E@I9ENoVar\"}").Text())["I9ENoVar"]);
            JObject tried = JObject.Parse(Client("api/apigbscripts/0?env=I9T", "{\"API\":\"" + Target + "\",\"HttpMethod\":\"get\",\"HttpHeader\":{},\"Body\":{}}").Text());
            Assert.Null(tried["ResponseCode"]);
        }

        private static System.Net.Http.HttpResponseMessage SaveScript(string comp, string name, string url, string method, string assertion, string postVariable)
        {
            return Client("api/apiscripts?name=" + name, "{\"APIComponent\":\"" + comp + "\",\"API\":\"Tgt\",\"relativeURL\":\"" + url + "\",\"HttpMethod\":\"" + method
                + "\",\"HttpHeader\":{},\"Body\":{\"1\":{}},\"Assertion\":{\"1\":" + assertion + "},\"PostVariable\":{\"1\":" + postVariable + "}}");
        }

        /// <summary>Posts as the client does where the action always cuts: characters that form encoding eats as au..au tokens.</summary>
        private static System.Net.Http.HttpResponseMessage Client(string url, string json)
        {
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
            Assert.True(JToken.DeepEquals(expected, actual), actual.ToString());
        }

        private static void Ok(System.Net.Http.HttpResponseMessage response)
        {
            string text = response.Text();
            Assert.True(response.IsSuccessStatusCode && !text.Contains("\"success\":false"), text);
        }

        private static string StartTarget()
        {
            string prefix = "http://127.0.0.1:" + StudioApi.FreePort() + "/";
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add(prefix);
            listener.Start();
            new Thread(() =>
            {
                while (true)
                {
                    HttpListenerContext c = listener.GetContext();
                    new StreamReader(c.Request.InputStream).ReadToEnd();
                    c.Response.ContentType = "application/json; charset=utf-8";
                    c.Response.AddHeader("Set-Cookie", "s=1; path=/");
                    byte[] body = Encoding.UTF8.GetBytes(new JObject { ["token"] = "t0k", ["path"] = c.Request.RawUrl, ["method"] = c.Request.HttpMethod }.ToString());
                    c.Response.OutputStream.Write(body, 0, body.Length);
                    c.Response.Close();
                }
            }) { IsBackground = true }.Start();
            return prefix;
        }
    }
}
