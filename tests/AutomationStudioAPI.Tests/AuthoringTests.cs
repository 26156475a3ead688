/*
 * Exercises how the studio keeps modules, test cases, custom functions, environments, locators and
 * settings as files under StudioApi.Web, posting bodies the way the client does. Each test calls
 * an endpoint and then checks the response, the files on disk, or both. The constructor requests
 * api/AS first so the base folders exist. Summary posts execution results to create report summary
 * files, and SummaryFiles finds them by environment name. Because every test works on the same
 * folders, figures are compared with what is on disk rather than with fixed counts.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using Newtonsoft.Json.Linq;
using Xunit;

namespace AutomationStudioAPI.Tests
{
    /// <summary>The studio's own file keeping, posted the way the client posts.</summary>
    public class AuthoringTests
    {
        /// <summary>
        /// A complete step with all seven keys, reused as the body of scripts and custom functions.
        /// </summary>
        private const string Step = "{\"teststepid\":\"1\",\"stepdescription\":\"Open\",\"action\":\"LaunchApplication\",\"locator\":\"\",\"locatorproperty\":\"\",\"value\":\"c.ApplicationURL\",\"exitIfFail\":\"Yes\"}";
        private static readonly string Summaries = StudioApi.Web + "Reports/TestSuiteSummaryfile/";

        public AuthoringTests()
        {
            // The client's first page: GET api/AS makes Modules, CustomFunction and TestSuite.
            StudioApi.Get("api/AS");
        }

        private static JToken J(HttpResponseMessage r) => JToken.Parse(r.Text());

        /// <summary>
        /// Compares as text, ignoring case, so both a JSON true and a string "True" count as
        /// success; a response without success cannot be parsed here.
        /// </summary>
        private static bool Ok(HttpResponseMessage r) => string.Equals(J(r)["success"].ToString(), "True", StringComparison.OrdinalIgnoreCase);

        /// <summary>
        /// Step keys run from 1 upward and each status becomes one result; EmailOption is NO, and
        /// the server confirms the post with success "PASS".
        /// </summary>
        private static void Summary(string env, params string[] statuses)
        {
            JObject list = new JObject { ["EmailOption"] = "NO" };
            for (int i = 0; i < statuses.Length; i++)
            {
                list[(i + 1).ToString()] = new JObject { ["Module"] = "AuM", ["testid"] = "AuT" + i, ["testcasename"] = "Au", ["status"] = statuses[i], ["reportpath"] = "x", ["duration"] = "00:00:01" };
            }
            Assert.Equal("PASS", (string)J(StudioApi.PostForm("api/execution?env=" + env + "&executionnature=Functional&clientmachineid=au", list.ToString(Newtonsoft.Json.Formatting.None)))["success"]);
        }

        private static string[] SummaryFiles(string env) =>
            Directory.GetFiles(Summaries, "*_" + env + "_*", SearchOption.AllDirectories).Select(f => f.Substring(Summaries.Length)).OrderBy(f => f).ToArray();

        [Fact]
        public void OverviewFiguresMatchTheDisk()
        {
            Assert.True(Ok(StudioApi.PostForm("api/testscript?module=AuOvM&testId=AuOvT&testcasename=Ov&test=1", "{\"1\":" + Step + "}")));
            Assert.True(Ok(StudioApi.PostForm("api/customfunction?customfunction=AuOvF", "{\"Objective\":\"o\",\"Parameter\":\"p\",\"AuOvF\":{\"1\":" + Step + "}}")));
            Summary("AuOv", "PASS", "FAIL", "FAIL");

            JObject figures = (JObject)J(StudioApi.Get("api/AS"))[0];
            string[] modules = Directory.GetDirectories(StudioApi.Web + "Modules");
            // Module folders count as components, and test-id folders inside them count as
            // scripts.
            Assert.Equal(modules.Length, (int)figures["totalcomponents"]);
            Assert.Equal(modules.Sum(m => Directory.GetDirectories(m).Length), (int)figures["totaltestscripts"]);
            Assert.Equal(Directory.GetFiles(StudioApi.Web + "CustomFunction").Length, (int)figures["totalcustomfunction"]);
            Assert.Equal(new[] { 3, 1, 2 }, new[] { (int)figures["lastresult"], (int)figures["totalpass"], (int)figures["totalfail"] });

            JObject widget = (JObject)J(StudioApi.Get("api/widget"));
            Assert.Equal(modules.Length, widget.Count);
            // The widget maps each module to its test count; AuOvM has one.
            Assert.Equal(1, (int)widget["AuOvM"]);
            Assert.Contains(J(StudioApi.Get("api/widget/0")), f => (string)f["FunctionName"] == "AuOvF" && (string)f["Parameter"] == "p");
            JToken newest = J(StudioApi.Get("api/report/0"));
            Assert.Equal("True", (string)newest["success"]);
            // The newest report's servermessage is compared with the file name of the first sorted
            // AuOv summary.
            Assert.Equal(Path.GetFileName(SummaryFiles("AuOv")[0]), (string)newest["servermessage"]);
        }

        [Fact]
        public void ModulesAndTestCasesAreSavedListedUpdatedRenamedAndDeleted()
        {
            Assert.True(Ok(StudioApi.PostForm("api/testscript?module=AuM1&testId=AuT1&testcasename=Login&test=1", "{\"1\":" + Step + ",\"2\":" + Step.Replace("c.ApplicationURL", "t.UserauplussignauX") + "}")));
            Assert.True(Ok(StudioApi.PostForm("api/testscript?module=AuM9&testId=AuT5&testcasename=Other&test=1", "{\"1\":" + Step + "}")));
            Assert.Equal("t.User+X", (string)JArray.Parse(File.ReadAllText(StudioApi.Web + "Modules/AuM1/AuT1/Login.json"))[0]["2"]["value"]);

            JToken all = J(StudioApi.Get("api/execution"));
            Assert.Equal("Login", (string)all["AuM1"][0]["TestName"]);
            Assert.Equal("AuT5", (string)all["AuM9"][0]["TestID"]);
            // An empty moduleName lists the modules themselves.
            Assert.Contains(":\"AuM9\"", StudioApi.Get("api/TestCase?moduleName=").Text());
            // A module's tests are listed under keys numbered Module1, Module2 and so on.
            Assert.Equal("{\"Module1\":\"AuT1\"}", StudioApi.Get("api/TestCase?moduleName=AuM1").Text());
            Assert.Equal("Login", (string)J(StudioApi.Get("api/TestCase?moduleName=AuM1&testid=AuT1"))["TestCaseName"]);

            Assert.True(Ok(StudioApi.PostForm("api/updatetestscript?module=AuM1&testid=AuT1&testcasename=Login&test=1", "{\"1\":" + Step.Replace("Open", "Reopen") + "}")));
            JToken read = J(StudioApi.Get("api/updatetestscript?module=AuM1&testid=AuT1"));
            Assert.Equal("Reopen", (string)read[0]["1"]["stepdescription"]);
            // Updating replaces the whole step set, so the old step 2 is gone.
            Assert.Null(read[0]["2"]);

            // Renaming the module moves its folder, and renaming the test changes both the id
            // folder and the file name.
            Assert.True(Ok(StudioApi.PostForm("api/TestCase?ExistingModuleName=AuM1", "{\"newModuleName\":\"AuM2\"}")));
            Assert.True(Ok(StudioApi.PostForm("api/TestCase?ExistingModuleName=AuM2&existingTestID=AuT1", "{\"newTestID\":\"AuT2\",\"newTestCaseName\":\"Login2\"}")));
            Assert.True(File.Exists(StudioApi.Web + "Modules/AuM2/AuT2/Login2.json"));
            Assert.False(Directory.Exists(StudioApi.Web + "Modules/AuM1"));

            // A GET with module and testid deletes that test case; empty names are refused, and
            // the other module is untouched.
            Assert.True(Ok(StudioApi.Get("api/customfunction?module=AuM2&testid=AuT2")));
            // The module key may be missing from the list once it is empty.
            Assert.Empty(J(StudioApi.Get("api/execution"))["AuM2"] ?? new JArray());
            Assert.False(Directory.Exists(StudioApi.Web + "Modules/AuM2/AuT2"));
            Assert.False(Ok(StudioApi.Get("api/customfunction?module=&testid=")));
            Assert.True(Directory.Exists(StudioApi.Web + "Modules/AuM9/AuT5"));
        }

        [Fact]
        public void TestCasePostAndRawBufferAreBothReachable()
        {
            // A form body with no query parameters returns 204 with no content.
            HttpResponseMessage plain = StudioApi.PostForm("api/TestCase", "=x");
            Assert.Equal(HttpStatusCode.NoContent, plain.StatusCode);
            Assert.Equal("{\"a\":\"b\"}", (string)J(StudioApi.PostForm("api/TestCase/PostRawBufferManual", "{\"a\":\"b\"}")));
        }

        [Fact]
        public void EnvironmentDataIsKeptAndMovesWithCopyRenameAndDelete()
        {
            string common = StudioApi.Web + "TestData/CommonTestData.json";
            // Copies environment QA into a new environment AuA.
            Assert.True(Ok(StudioApi.Get("api/or?env=QA&envcopy=AuA")));
            Assert.True(Ok(StudioApi.PostForm("api/testdata?env=AuA", "{\"ApplicationURL\":\"http://127.0.0.1/\",\"User\":\"bob\",\"Dir\":\"C:\\\\au\"}")));
            // Merging keeps existing keys and adds new ones: User stays "bob" instead of "zzz",
            // and Pass is appended at the end.
            Assert.True(Ok(StudioApi.PostForm("api/testscript?environment=AuA", "{\"User\":\"zzz\",\"Pass\":\"pw\"}")));
            Assert.Equal("{\"ApplicationURL\":\"http://127.0.0.1/\",\"User\":\"bob\",\"Dir\":\"C:\\\\au\",\"Pass\":\"pw\"}", StudioApi.Get("api/testscript?commonitem=AuA").Text());

            Assert.True(Ok(StudioApi.PostForm("api/testscript?environment=AuA&module=AuM&testId=AuT1", "{\"1\":{\"Col\":\"v\"}}")));
            Assert.Equal("v", (string)J(StudioApi.Get("api/updatetestscript?env=AuA&module=AuM&testid=AuT1"))[0]["1"]["Col"]);
            // The grid's rows: the first two columns (row id, TESTID) are not test data.
            string rows = "{\"id\":0,\"TESTID\":\"AuT1\",\"Col\":\"x\"},{\"id\":1,\"TESTID\":\"AuT1\",\"Col\":\"y\"},{\"id\":2,\"TESTID\":\"AuT2\",\"Col\":\"C:\\\\z\"}";
            // The grid's rows are grouped by TESTID and renumbered from 1 within each test: AuT1's
            // x and y become 1 and 2, and AuT2's row becomes 1.
            Assert.True(Ok(StudioApi.PostForm("api/testdata?env=AuA&module=AuM", "{[" + rows + "]}")));
            Assert.Equal("{\"AuT1\":[{\"1\":{\"Col\":\"x\"},\"2\":{\"Col\":\"y\"}}],\"AuT2\":[{\"1\":{\"Col\":\"C:\\\\z\"}}]}", StudioApi.Get("api/testdata?env=AuA&module=AuM").Text());

            Summary("AuA", "PASS");
            // Renaming the environment also renames its summary files; the single Summary call
            // made two files, and both move to AuB.
            Assert.True(Ok(StudioApi.Get("api/or/1?oldname=AuA&newname=AuB")));
            Assert.Empty(SummaryFiles("AuA"));
            Assert.Equal(2, SummaryFiles("AuB").Length);
            Assert.Equal("x", (string)J(StudioApi.Get("api/testdata?env=AuB&module=AuM"))["AuT1"][0]["1"]["Col"]);
            Assert.Equal("bob", (string)J(StudioApi.Get("api/testscript?commonitem=AuB"))["User"]);

            // Deleting AuB removes its summaries, its test-case data folder and its entry in the
            // common data, while QA remains.
            Assert.True(Ok(StudioApi.Get("api/or?env=AuB")));
            Assert.Empty(SummaryFiles("AuB"));
            Assert.False(Directory.Exists(StudioApi.Web + "TestData/TestCaseData/AuB"));
            Assert.DoesNotContain("AuB", File.ReadAllText(common));
            Assert.Contains("\"QA\"", File.ReadAllText(common));
        }

        [Fact]
        public void MissingEnvironmentIsRefused()
        {
            // An unknown environment is read as an empty object, not as an error.
            Assert.Equal("{}", StudioApi.Get("api/testscript?commonitem=AuNone").Text());
            Assert.False(Ok(StudioApi.PostForm("api/testscript?environment=AuNone", "{\"K\":\"v\"}")));
            Assert.False(Ok(StudioApi.PostForm("api/testdata?env=AuNone", "{\"K\":\"v\"}")));
            Assert.False(Ok(StudioApi.Get("api/or?env=AuNone&envcopy=AuNew")));
            Assert.False(Ok(StudioApi.Get("api/or/1?oldname=AuNone&newname=AuNew")));
            Assert.False(Ok(StudioApi.Get("api/or?env=AuNone")));
            Assert.DoesNotContain("AuNew", File.ReadAllText(StudioApi.Web + "TestData/CommonTestData.json"));
        }

        [Fact]
        public void NamesOutsideTheirFolderAreRefused()
        {
            Assert.False(Ok(StudioApi.PostForm("api/testscript?module=..&testId=OR&testcasename=OR&test=1", "{\"1\":" + Step + "}")));
            Assert.False(Ok(StudioApi.PostForm("api/testscript?environment=..&module=../CommonTestData&testId=T", "{\"1\":{\"Col\":\"v\"}}")));
            Assert.False(Ok(StudioApi.Get("api/or?env=../../Modules")));
            Assert.False(Ok(StudioApi.Get("api/or/1?oldname=QA&newname=../QA")));
            Assert.Equal("{}", StudioApi.Get("api/testdata?env=..&module=Configuration").Text());
            Assert.Equal("{}", StudioApi.Get("api/customfunction/1?customfunctionName=../TestData/Configuration").Text());
            Assert.False(Ok(StudioApi.Get("api/customfunction?module=..&testid=TestData")));
            Assert.Equal("{}", StudioApi.Get("api/TestCase?moduleName=../TestData").Text());
            Assert.True(File.Exists(StudioApi.Web + "TestData/Configuration.json"));
            Assert.NotNull(JArray.Parse(File.ReadAllText(StudioApi.Web + "OR/OR.json"))[0]["Id"]);
            Assert.Contains("\"QA\"", File.ReadAllText(StudioApi.Web + "TestData/CommonTestData.json"));
        }

        [Fact]
        public void LocatorsAreAddedListedAndRedirected()
        {
            // Locator properties arrive with au tokens; the XPath listing returns them decoded.
            Assert.True(Ok(StudioApi.PostForm("api/customfunction", "{\"1\":{\"locator\":\"id\",\"locatorproperty\":\"auq\"},\"2\":{\"locator\":\"XPath\",\"locatorproperty\":\"//inputaubigopenbracketau@nameauequalsignau'auq'aubigclosebracketau\"}}")));
            // "id" was posted but "Id" is queried, so the locator name is matched regardless of
            // case.
            Assert.Equal("auq", (string)J(StudioApi.Get("api/or/0?ilocatorname=Id"))["locatorlist"]["auq"]);
            Assert.NotNull(J(StudioApi.Get("api/or/0?ilocatorname=XPath"))["locatorlist"]["//input[@name='auq']"]);
            HttpContent or = new StringContent("[{\"Id\":{\"auq\":\"\",\"aur\":\"XPath||//a\"}}]", Encoding.UTF8, "application/json");
            // Only entries with an empty value are listed: auq is returned, while aur, which holds
            // an "XPath||" redirect, is not.
            Assert.Equal("{\"auq\":\"auq\"}", StudioApi.Post("api/or?ilocatorname=Id", or).Text());

            // The \\\\\\" in C# becomes \" in JSON, a quote in the value. The old Id entry turns
            // into a redirect to the new XPath, which gets an empty entry, so auq drops out of the
            // Id listing.
            Assert.True(Ok(StudioApi.PostForm("api/or", "{\"0\":{\"oldName\":\"Id\",\"oldValue\":\"auq\",\"newName\":\"XPath\",\"newValue\":\"//inputaubigopenbracketau@idauequalsignau\\\"auq\\\"aubigclosebracketau\"}}")));
            JToken repo = JArray.Parse(File.ReadAllText(StudioApi.Web + "OR/OR.json"))[0];
            Assert.Equal("XPath||//input[@id=\"auq\"]", (string)repo["Id"]["auq"]);
            Assert.Equal("", (string)repo["XPath"]["//input[@id=\"auq\"]"]);
            Assert.Null(J(StudioApi.Get("api/or/0?ilocatorname=Id"))["locatorlist"]["auq"]);
        }

        [Fact]
        public void CustomFunctionsFromBothWritersAreListedReadAndDeleted()
        {
            string body = "{\"Objective\":\"Open it\",\"Parameter\":\"url\",\"F\":{\"1\":" + Step + ",\"2\":" + Step + "}}";
            // A body with no step block named after the function is refused.
            Assert.False(Ok(StudioApi.PostForm("api/customfunction?customfunction=AuFn1", "{\"Objective\":\"Open it\"}")));
            Assert.True(Ok(StudioApi.PostForm("api/customfunction?customfunction=AuFn1", body.Replace("\"F\"", "\"AuFn1\""))));
            // The second writer is the testscript endpoint; both files must show up in every
            // listing.
            Assert.True(Ok(StudioApi.PostForm("api/testscript?customfunctionName=AuFn2&test=1", body.Replace("\"F\"", "\"AuFn2\""))));

            JToken list = J(StudioApi.Get("api/customfunction"));
            Assert.Equal("AuFn2", (string)list["AuFn2"]);
            Assert.Equal("AuFn1", (string)J(StudioApi.Get("api/testscript?actionname=x"))["AuFn1"]);
            foreach (string name in new[] { "AuFn1", "AuFn2" })
            {
                JToken read = J(StudioApi.Get("api/customfunction/1?customfunctionName=" + name));
                Assert.Equal("url", (string)read["Parameter"]);
                Assert.Equal(2, read[name].Count());
                Assert.Contains(J(StudioApi.Get("api/widget/0")), f => (string)f["FunctionName"] == name);
            }

            Assert.True(Ok(StudioApi.Get("api/customfunction/2?customfunctionName=AuFn2")));
            Assert.False(File.Exists(StudioApi.Web + "CustomFunction/AuFn2.json"));
            // A second delete of the same function fails because the file is already gone.
            Assert.False(Ok(StudioApi.Get("api/customfunction/2?customfunctionName=AuFn2")));
        }

        [Fact]
        public void SettingsAreSavedAndReadBack()
        {
            string config = StudioApi.Web + "TestData/Configuration.json", suite = StudioApi.Web + "TestSuite/RegressionSuite.json";
            // Both files are shared with other tests and are restored in the finally block.
            string keptConfig = File.ReadAllText(config), keptSuite = File.Exists(suite) ? File.ReadAllText(suite) : null;
            try
            {
                File.Delete(suite);
                // Posting a test case to cicd writes the suite with it as the first TestSuite
                // entry.
                Assert.True(Ok(StudioApi.PostForm("api/cicd", "{\"Module\":\"AuM\",\"TestID\":\"AuT1\",\"TestCaseName\":\"Au\"}")));
                Assert.Equal("AuT1", (string)JObject.Parse(File.ReadAllText(suite))["TestSuite"][0]["TestID"]);
                File.Delete(suite);
                Assert.True(Ok(StudioApi.PostForm("api/configuration", "{\"DefaultEnvironment\":\"QA\",\"DefaultBrowser\":\"chrome\",\"DashboardHistoryCount\":\"3\",\"DashboardTotalDayCount\":\"9\"}")));
                Assert.True(Ok(StudioApi.PostForm("api/configuration/1", "{\"HUBMachineName\":\"127.0.0.1\",\"HUBPort\":\"4999\"}")));
                Assert.True(Ok(StudioApi.PostForm("api/configuration/2", "{\"ReportingHeaderName\":\"Au\\\\Studio\",\"HeaderColorCode\":\"#112233\",\"SubHeaderColorCode\":\"#445566\"}")));
                Assert.True(Ok(StudioApi.PostForm("api/configuration/3", "{\"SenderEmail\":\"a@127.0.0.1\",\"SenderPassword\":\"pw\",\"ReceiverEmail\":\"b@127.0.0.1\"}")));
                Assert.Equal("YES", (string)JObject.Parse(File.ReadAllText(suite))["EmailOption"]);
                JObject read = (JObject)J(StudioApi.Get("api/cicd?TestSuiteName=RegressionSuite"));
                // The sender address is returned, but the password is not.
                Assert.True((string)read["FormEmailAddress"] == "a@127.0.0.1" && read["FEmailPassword"] == null, read.ToString());

                JToken saved = J(StudioApi.Get("api/dashboard"))["Configuration"];
                // "Au\\\\\\\\Studio" in C# is Au\\\\Studio in JSON, which decodes to Au\Studio.
                Assert.Equal(new[] { "3", "9", "4999", "Au\\Studio", "#445566", "b@127.0.0.1" },
                    new[] { "DashboardHistoryCount", "DashboardTotalDayCount", "HUBPort", "ReportingHeaderName", "SubHeaderColorCode", "ReceiverEmail" }.Select(k => (string)saved[k]));
                Assert.Contains(J(StudioApi.Get("api/dashboard"))["CommonTestData"], e => (string)e["Environment"] == "QA");
                Assert.True((bool)J(StudioApi.Get("api/dashboard"))["success"]);
                // A truncated configuration file makes the dashboard report success false.
                File.WriteAllText(config, "{\"DefaultEnvironment\":");
                Assert.False((bool)J(StudioApi.Get("api/dashboard"))["success"]);
            }
            finally
            {
                File.WriteAllText(config, keptConfig);
                File.Delete(suite);
                if (keptSuite != null)
                {
                    File.WriteAllText(suite, keptSuite);
                }
            }
        }

        [Fact]
        public void ApiScriptNameCheckFindsASavedScript()
        {
            // Only quotes are tokenised here; the slashes in the relative URL go through
            // unchanged.
            string script = "{\"APIComponent\":\"AuComp\",\"relativeURL\":\"/api/values\",\"HttpMethod\":\"GET\",\"Body\":\"\"}".Replace("\"", "audoublequotesau");
            Assert.True((bool)J(StudioApi.PostForm("api/apiscripts?name=AuScript", script))["success"]);
            Assert.True((bool)J(StudioApi.Get("api/apiscripts?Name=AuScript"))["success"]);
            Assert.False((bool)J(StudioApi.Get("api/apiscripts?Name=AuNoScript"))["success"]);
        }
    }
}
