/*
 * Runs saved UI test cases through api/execution in a local Chromium against a login page this
 * class writes. It then reads the HTML reports from disk to count passing and failing rows,
 * screenshots and iteration totals. Helpers build the client's step JSON, save test cases and data
 * rows, copy an environment from QA that points at the page, and post suite results to produce
 * summaries. Each test follows the same order: Env, then Data and Save, then Run or Suite, and
 * only then Report, Counts and the endpoints that read what was written. The last test posts two
 * suites and checks the figures the summary, dashboard, overview and report endpoints derive from
 * them.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web.Configuration;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace AutomationStudioAPI.Tests
{
    /// <summary>
    /// A saved UI test case run in Chromium (under Xvfb) on a page of this machine,
    /// the suite summary, and the figures read back from the summaries.
    /// </summary>
    public class RunTests
    {
        /// <summary>
        /// Public prefix of report URLs from the ReportPublishURL app setting; the rest of such a
        /// URL is the path under Reports on disk.
        /// </summary>
        private static readonly string Published = WebConfigurationManager.AppSettings["ReportPublishURL"];

        [Fact]
        public void UiRunWritesOneReportRowAStepWithScreenshots()
        {
            string env = Env("RunUI");
            // "auplussignau" is the client's token for "+": the title check reads "Welcome " + t.User.
            Save("RunRun", "TC01", "Login", "LaunchApplication|||c.ApplicationURL|yes", "Type|id|user|t.User|no",
                 "Check|id|agree||no", "Click|id|go||no", "MatchTitleText|||Welcome auplussignaut.User|no");
            // Two data rows, so the case runs as two iterations, alice then bob.
            Data(env, "RunRun", "TC01", "{\"1\":{\"User\":\"alice\"},\"2\":{\"User\":\"bob\"}}");

            // "For each step" saves one screenshot per step.
            JObject run = Run("RunRun", "TC01", "Login", env, "For each step");
            Assert.Equal("PASS", (string)run["status"]);
            string report = Report(run);
            // Five steps times two iterations gives ten pass rows and ten screenshots.
            Assert.Equal(10, Count(report, "tdborder_1_Pass"));
            Assert.Equal(0, Count(report, "tdborder_1_Fail"));
            // The last iteration's title check shows bob, so the data value was joined to the
            // literal text.
            Assert.Contains("<b>Welcome bob</b>", report);
            Assert.Equal(10, Directory.GetFiles(Path.GetDirectoryName(ReportFile(run)), "*_STEP-*.png").Length);
            // Screenshot names are iteration_STEP-step, so 2_STEP-5 is the title check of the
            // second row.
            Assert.Contains("2_STEP-5.png", report);

            // A step whose locator is not on the page fails; only its screenshot is saved.
            Save("RunRun", "TC02", "Missing", "LaunchApplication|||c.ApplicationURL|yes", "Click|id|nothere||no");
            // TC02 has no data rows, yet one iteration runs: one pass row for the launch, then the
            // locator error.
            run = Run("RunRun", "TC02", "Missing", env, "For step failure");
            Assert.Equal("FAIL", (string)run["status"]);
            report = Report(run);
            Assert.Equal(1, Count(report, "tdborder_1_Pass"));
            Assert.Contains("Unable to locate element", report);
            // Exactly one image: the failed second step of the first iteration.
            Assert.Equal(new[] { "1_STEP-2.png" }, Directory.GetFiles(Path.GetDirectoryName(ReportFile(run)), "*.png").Select(Path.GetFileName));
        }

        [Fact]
        public void RunnerBranches()
        {
            string env = Env("RunBR");
            // Rows are saved only for Custom; the other test ids run without data and still get
            // one iteration.
            Data(env, "RunBr", "Custom", "{\"1\":{\"User\":\"carol\"}}");

            // An unknown execution nature runs nothing.
            JObject run = Run("RunBr", "Exit", "Exit", env, "For each step", "Weird");
            // Exit has not been saved yet. An unknown nature gives FAIL with an empty htmlPath, so
            // no report path is returned.
            Assert.Equal("FAIL", (string)run["status"]);
            Assert.Equal("", (string)run["htmlPath"]);

            // A failing step marked exitIfFail ends the iteration.
            Save("RunBr", "Exit", "Exit", "LaunchApplication|||c.ApplicationURL|no", "Click|id|nothere||yes", "MatchTitleText|||Login|no");
            // The launch passes and the Click fails and exits, so the title check never runs: 1
            // pass, 1 fail.
            run = Run("RunBr", "Exit", "Exit", env, "For each step");
            Assert.Equal("FAIL", (string)run["status"]);
            Assert.Equal("1|1", Counts(Report(run)));

            // A missing test-data column fails its step (counted once) and ends the iteration.
            Save("RunBr", "NoCol", "NoCol", "LaunchApplication|||c.ApplicationURL|no", "Type|id|user|t.Nope|no", "MatchTitleText|||Login|no");
            // t.Nope names no column, which gives one failure, and the title check after it is
            // skipped.
            run = Run("RunBr", "NoCol", "NoCol", env, "For each step");
            Assert.Equal("FAIL", (string)run["status"]);
            string report = Report(run);
            Assert.Contains("Column header 'Nope' does not exist", report);
            Assert.Equal("1|1", Counts(report));

            // A custom function's steps run in place of the step, with the step's value as its t. data.
            string function = "{\"Objective\":\"Open and sign in\",\"Parameter\":\"user\",\"RunOpen\":"
                + Steps("LaunchApplication|||c.ApplicationURL|no", "Type|id|user|t.User|no") + "}";
            // A function is stored with an objective, a parameter name, and its steps under a key
            // equal to its own name.
            Assert.Contains("true", StudioApi.PostForm("api/customfunction?customfunction=RunOpen", function).Text());
            // Using the function name as an action expands its two steps. With Click and the title
            // check that makes four passes, and the calling step gets no row of its own.
            Save("RunBr", "Custom", "Custom", "RunOpen|||t.User|no", "Click|id|go||no", "MatchTitleText|||Welcome carol|no");
            run = Run("RunBr", "Custom", "Custom", env, "For each step");
            Assert.Equal("PASS", (string)run["status"]);
            Assert.Equal("4|0", Counts(Report(run)));

            // A function nested in a nested function keeps the steps that follow it.
            Assert.Contains("true", StudioApi.PostForm("api/customfunction?customfunction=RunType", "{\"Objective\":\"o\",\"Parameter\":\"user\",\"RunType\":" + Steps("Type|id|user|t.User|no") + "}").Text());
            // Three levels: RunTop calls RunMid, which calls RunType and then Click.
            Assert.Contains("true", StudioApi.PostForm("api/customfunction?customfunction=RunMid", "{\"Objective\":\"o\",\"Parameter\":\"user\",\"RunMid\":" + Steps("RunType|||t.User|no", "Click|id|go||no") + "}").Text());
            Assert.Contains("true", StudioApi.PostForm("api/customfunction?customfunction=RunTop", "{\"Objective\":\"o\",\"Parameter\":\"user\",\"RunTop\":" + Steps("RunMid|||t.User|no") + "}").Text());
            // The literal erin is passed down. Launch, Type, the Click after RunType, and the
            // title check give four passes.
            Save("RunBr", "Nested", "Nested", "LaunchApplication|||c.ApplicationURL|no", "RunTop|||erin|no", "MatchTitleText|||Welcome erin|no");
            run = Run("RunBr", "Nested", "Nested", env, "For each step");
            Assert.Equal("PASS", (string)run["status"]);
            Assert.Equal("4|0", Counts(Report(run)));

            // A utility in the locator property gives the locator; GetElementIndex only records the
            // index, ClickOnDynamicObject clicks.
            Data(env, "RunBr", "Dynamic", "{\"1\":{\"User\":\"fay\"}}");
            // Six passes. The title still reads Login after GetElementIndex, so it did not click,
            // and reads Welcome fay after ClickOnDynamicObject.
            Save("RunBr", "Dynamic", "Dynamic", "LaunchApplication|||c.ApplicationURL|no", "Type|id|utility.SelectCurrentDate('user')|t.User|no",
                 "GetElementIndex|tagname|button|Go|no", "MatchTitleText|||Login|no", "ClickOnDynamicObject|tagname|button|Go|no", "MatchTitleText|||Welcome fay|no");
            run = Run("RunBr", "Dynamic", "Dynamic", env, "For each step");
            Assert.Equal("PASS", (string)run["status"]);
            report = Report(run);
            Assert.Equal("6|0", Counts(report));
            // The report shows the recorded index.
            Assert.Contains("Element-Index", report);

            // Exist on a step that locates no element fails its step.
            Save("RunBr", "Exist", "Exist", "LaunchApplication|||c.ApplicationURL|no", "Exist||x||no");
            // An empty locator with property x finds nothing.
            run = Run("RunBr", "Exist", "Exist", env, "For each step");
            Assert.Equal("FAIL", (string)run["status"]);
            report = Report(run);
            Assert.Equal("1|1", Counts(report));
            Assert.Contains("Unable to perform <b>Exist</b>", report);

            // A custom function's step naming no keyword fails its step.
            Assert.Contains("true", StudioApi.PostForm("api/customfunction?customfunction=RunTypo", "{\"Objective\":\"o\",\"Parameter\":\"\",\"RunTypo\":" + Steps("Clik|id|go||no") + "}").Text());
            // x is the value passed to the function, whose misspelled action fails with an
            // unexpected-error message.
            Save("RunBr", "Typo", "Typo", "LaunchApplication|||c.ApplicationURL|no", "RunTypo|||x|no");
            run = Run("RunBr", "Typo", "Typo", env, "For each step");
            Assert.Equal("FAIL", (string)run["status"]);
            report = Report(run);
            Assert.Equal("1|1", Counts(report));
            Assert.Contains("Method 'Clik' has unexpected error", report);

            // A step spelled as the repository's key ("Id") reaches the locator its entry is redirected to.
            Assert.Contains("True", StudioApi.PostForm("api/or", "{\"0\":{\"oldName\":\"Id\",\"oldValue\":\"old\",\"newName\":\"XPath\",\"newValue\":\"//inputaubigopenbracketau@idauequalsignau'user'aubigclosebracketau\"}}").Text());
            // The repository post renames the Id/old entry to an XPath entry. The case passes only
            // if the Type step, still written as Id and old, reaches the user input through it.
            Data(env, "RunBr", "Redirect", "{\"1\":{\"User\":\"dan\"}}");
            Save("RunBr", "Redirect", "Redirect", "LaunchApplication|||c.ApplicationURL|no", "Type|Id|old|t.User|no", "Click|id|go||no", "MatchTitleText|||Welcome dan|no");
            Assert.Equal("PASS", (string)Run("RunBr", "Redirect", "Redirect", env, "For each step")["status"]);

            // A Mousehover step gets its row, and the steps after it still run.
            Save("RunBr", "Hover", "Hover", "LaunchApplication|||c.ApplicationURL|no", "Mousehover|id|go||no", "MatchTitleText|||Nope|no");
            // The title check expects Nope and fails, making the run FAIL, yet all three steps get
            // rows.
            run = Run("RunBr", "Hover", "Hover", env, "For each step");
            Assert.Equal("FAIL", (string)run["status"]);
            report = Report(run);
            // Pass and fail rows are counted together; only the hover step's row, not its outcome,
            // is asserted.
            Assert.Equal(3, Count(report, "tdborder_1_Pass") + Count(report, "tdborder_1_Fail"));
            Assert.Contains("Mousehover", report);
        }

        [Fact]
        public void SuiteSummaryIsWrittenWithItsEnvironmentCopyWithMailOffAndOn()
        {
            // Mail off, two results: one PASS row and one FAIL row in the summary.
            JObject done = Suite("RunSUM", "NO", "RunSumA|PASS|00:00:10", "RunSumB|FAIL|00:00:20");
            Assert.Equal("PASS", (string)done["success"]);
            // The summary file name is the last segment of the published path.
            string name = ((string)done["testSuitePath"]).Split('/').Last();
            Assert.StartsWith(Published + "TestSuiteSummaryfile/", (string)done["testSuitePath"]);
            string summary = File.ReadAllText(StudioApi.Web + "Reports/TestSuiteSummaryfile/" + name);
            // The environment subfolder holds an identical copy.
            Assert.Equal(summary, File.ReadAllText(StudioApi.Web + "Reports/TestSuiteSummaryfile/RunSUM/" + name));
            Assert.Equal(1, Count(summary, "tdborder_1_Pass"));
            Assert.Equal(1, Count(summary, "tdborder_1_Fail"));
            Assert.Contains(">RunSumB</td>", summary);
            // The case name's backslash is written into the summary unchanged.
            Assert.Contains("RunSumB\\case", summary);

            // Mail on: the mail is not sent here (an empty receiver stops it before any host is
            // called); the summary is written all the same.
            Thread.Sleep(1100);
            // The pause above gives the second summary a later timestamp in its name, so two files
            // exist instead of one overwritten.
            done = Suite("RunSUM", "yes", "RunSumA|PASS|00:00:10");
            Assert.Equal("PASS", (string)done["success"]);
            Assert.Equal(2, Directory.GetFiles(StudioApi.Web + "Reports/TestSuiteSummaryfile/RunSUM/").Length);
        }

        [Fact]
        public void FiguresMatchAPassingAndAFailingSuite()
        {
            Save("RunFigA", "TC01", "A", "Exist|id|a||no");
            Save("RunFigB", "TC01", "B", "Exist|id|b||no");
            // Two suites for RunFIG: first A PASS in 1:00 and B FAIL in 0:30, then A PASS in 0:30.
            string first = ((string)Suite("RunFIG", "NO", "RunFigA|PASS|00:01:00", "RunFigB|FAIL|00:00:30")["testSuitePath"]).Split('/').Last();
            Thread.Sleep(1100);
            string last = ((string)Suite("RunFIG", "NO", "RunFigA|PASS|00:00:30")["testSuitePath"]).Split('/').Last();
            // A summary name splits on _ into TestSummary, env, date (MM-dd-yyyy) and time; the
            // date and time parts key the figures.
            string[] f = first.Replace(".html", "").Split('_'), l = last.Replace(".html", "").Split('_');
            // The figures key days as dd MMM yyyy, so the MM-dd-yyyy part is reformatted.
            string day = DateTime.ParseExact(f[2], "MM-dd-yyyy", null).ToString("dd MMM yyyy");

            // The last runs keyed date|time with pass|fail case counts: 1|0 for the second suite
            // and 1|1 for the first, so the totals are 2 passes and 1 fail.
            JObject runs = Json("api/summary?env=RunFIG&edate=Execution Results 5");
            Assert.Equal("1|0", (string)runs[day + "|" + l[3]]);
            Assert.Equal("1|1", (string)runs[day + "|" + f[3]]);
            Assert.Equal(("2", "1"), ((string)runs["SummaryPass"], (string)runs["SummaryFail"]));
            // Figures for one run, picked by its date with slashes and its time: pass|fail per
            // module, plus totals.
            JObject one = Json("api/summary?env=RunFIG&edate=" + f[2].Replace('-', '/') + "&etime=" + f[3]);
            Assert.Equal("{\"RunFigA\":\"1|0\",\"RunFigB\":\"0|1\",\"SummaryPass\":\"1\",\"SummaryFail\":\"1\"}", one.ToString(Formatting.None));
            // The seven-day dashboard has one key per day.
            Assert.Equal(7, Json("api/summary?dashboardtotaldays=7").Count);
            // The times run on that date are exactly the two summary times.
            Assert.Equal(new[] { f[3], l[3] }.OrderBy(t => t), Json("api/summary?env=RunFIG&executiondate=" + f[2].Replace('-', '/')).Properties().Select(p => p.Name).OrderBy(t => t));

            // Dashboard 0 counts passes and dashboard 1 counts fails per module: A passed twice, B
            // failed once.
            JObject passed = Json("api/dashboard/0?env=RunFIG&histortyCount=5"), failed = Json("api/dashboard/1?env=RunFIG&histortyCount=5");
            Assert.Equal((2, 0), ((int)passed["RunFigA"], (int)passed["RunFigB"]));
            Assert.Equal((0, 1), ((int)failed["RunFigA"], (int)failed["RunFigB"]));
            JObject minutes = Json("api/dashboard?env=RunFIG&histortyCount=5");
            // Minutes per run are the summed durations: 1:00 + 0:30 = 1.5, and 0:30 = 0.5.
            Assert.Equal((1.5, 0.5), ((double)minutes[day + " | " + f[3]], (double)minutes[day + " | " + l[3]]));

            JToken overview = JArray.Parse(StudioApi.Get("api/AS").Text())[0];
            // These figures match the last suite: one pass, no fail.
            Assert.Equal((1, 1, 0), ((int)overview["lastresult"], (int)overview["totalpass"], (int)overview["totalfail"]));
            // report/0 names the newest summary file.
            Assert.Equal(last, (string)Json("api/report/0")["servermessage"]);
        }

        // An environment (copied from QA) whose ApplicationURL is a page this test writes.
        private static string Env(string env)
        {
            // Clicking the page's button sets the title to Welcome followed by the typed user,
            // which MatchTitleText then checks.
            string page = StudioApi.Root + "runlogin.html";
            File.WriteAllText(page, "<html><head><title>Login</title></head><body><input id='user'><input type='checkbox' id='agree'>"
                + "<button id='go' onclick=\"document.title='Welcome '+document.getElementById('user').value\">Go</button></body></html>");
            // chromedriver is copied from the system into SeleniumDLL only when absent there.
            string driver = StudioApi.Web + "SeleniumDLL/chromedriver";
            if (!File.Exists(driver))
            {
                File.Copy("/usr/bin/chromedriver", driver);
            }
            StudioApi.Get("api/AS"); // the client's first page, which makes Modules, CustomFunction and TestSuite
            // Copies QA's repository to env, then points env's ApplicationURL at the page.
            Assert.Contains("True", StudioApi.Get("api/or?env=QA&envcopy=" + env).Text());
            Assert.Contains("True", StudioApi.PostForm("api/testdata?env=" + env, "{\"Environment\":\"" + env + "\",\"ApplicationURL\":\"file://" + page + "\"}").Text());
            return env;
        }

        // Steps "action|locator|locatorproperty|value|exitIfFail" as the client sends them.
        private static string Steps(params string[] steps)
        {
            // Steps are keyed 1, 2, ... in order, and each string needs five |-separated parts or
            // the indexing throws. Example: "Click|id|go||no" gives locator id, property go, an
            // empty value and exitIfFail no.
            JObject all = new JObject();
            for (int i = 0; i < steps.Length; i++)
            {
                string[] p = steps[i].Split('|');
                all[(i + 1).ToString()] = new JObject { { "teststepid", (i + 1).ToString() }, { "stepdescription", p[0] + " step" }, { "action", p[0] },
                    { "locator", p[1] }, { "locatorproperty", p[2] }, { "value", p[3] }, { "exitIfFail", p[4] } };
            }
            return all.ToString(Formatting.None);
        }

        private static void Save(string module, string testId, string name, params string[] steps)
        {
            // With test=1 the endpoint saves steps; Data uses the same endpoint with environment
            // instead and saves data rows.
            Assert.Contains("True", StudioApi.PostForm("api/testscript?module=" + module + "&testId=" + testId + "&testcasename=" + name + "&test=1", Steps(steps)).Text());
        }

        private static void Data(string env, string module, string testId, string rows)
        {
            Assert.Contains("True", StudioApi.PostForm("api/testscript?environment=" + env + "&module=" + module + "&testId=" + testId, rows).Text());
        }

        private static JObject Run(string module, string testId, string name, string env, string screenshot, string nature = "Functional")
        {
            // Runs locally in chrome with no hub. The screenshot mode is escaped because it
            // contains spaces.
            return Json("api/execution?module=" + module + "&testid=" + testId + "&testcasename=" + name + "&env=" + env + "&browser=chrome&runat=local&screenshot="
                + Uri.EscapeDataString(screenshot) + "&hubmachine=&portnumber=&executionnature=" + nature + "&clientmachineid=run");
        }

        // Posts the results of a suite ("module|status|duration" each) for env.
        private static JObject Suite(string env, string mail, params string[] results)
        {
            // The receiver address is empty, and start and end times are fixed strings.
            JObject body = new JObject { { "EmailOption", mail }, { "FormEmailAddress", "studio@localhost" }, { "FEmailPassword", "x" },
                { "ReceiverEmailAddress", "" }, { "Browser", "chrome" }, { "StartTime", "12/13/2026 10:00:00" }, { "EndTime", "12/13/2026 10:01:30" } };
            for (int i = 0; i < results.Length; i++)
            {
                string[] r = results[i].Split('|');
                // Each result gets test id TC01, a case name of module\case, and a report under
                // the published URL.
                body[(i + 1).ToString()] = new JObject { { "Module", r[0] }, { "testid", "TC01" }, { "testcasename", r[0] + "\\case" }, { "status", r[1] },
                    { "reportpath", Published + "run.html" }, { "duration", r[2] } };
            }
            // The same execution endpoint as Run, but posted a body of results, which makes it
            // write a suite summary.
            return JObject.Parse(StudioApi.PostForm("api/execution?env=" + env + "&executionnature=Functional&clientmachineid=run", body.ToString(Formatting.None)).Text());
        }

        private static string ReportFile(JObject run)
        {
            string url = (string)run["htmlPath"];
            Assert.StartsWith(Published, url);
            // Maps a published URL back to its file under Reports by dropping the prefix.
            return StudioApi.Web + "Reports/" + url.Substring(Published.Length);
        }

        private static string Report(JObject run)
        {
            return File.ReadAllText(ReportFile(run));
        }

        // "pass|fail" step counts from the report's iteration footer.
        private static string Counts(string report)
        {
            // Takes the first footer row of two number cells followed by a cell starting with
            // chrome(; a report without one gives "|".
            Match m = Regex.Match(report, @">(\d+)</TD>\s*<TD[^>]*>(\d+)</TD>\s*<TD[^>]*>chrome\(");
            return m.Groups[1].Value + "|" + m.Groups[2].Value;
        }

        // Cells of a status class (the style sheet's own rule left out).
        private static int Count(string html, string cssClass)
        {
            // Quoting the class name restricts matches to cell attributes and excludes the style
            // sheet.
            return Regex.Matches(html, "'" + cssClass + "'").Count;
        }

        private static JObject Json(string url)
        {
            return JObject.Parse(StudioApi.Get(url).Text());
        }
    }
}
