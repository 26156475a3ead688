/*
 * Runs one automated UI test case and reports on it. The method loads the test script, the object
 * repository files and the environment's common test data, and fails early if the script or the
 * data is empty. It then runs the script once per data iteration, opening a browser each time, and
 * writes every iteration into one HTML report. It returns a string dictionary with a PASS or FAIL
 * status, the report path and the run duration.
 */
namespace AutomationStudioAPI.Models
{
    using Newtonsoft.Json.Linq;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Threading;
    using Microsoft.VisualBasic;

    public class ScriptExecutionFlow
    {
        /// <summary>
        /// Every exit path adds the keys "status" and "htmlPath". The early exit on an empty test
        /// script leaves out "testRunDuration", so callers reading that key only get it on the
        /// other paths.
        /// </summary>
        public Dictionary<string, string> AutomationExecutionScriptFlow(string DatasheetPath, string Env, string Module, string TestID, string TestName, string ReportPath, string testscriptPath, string browserName, string ORPath, string ScreenShotOption, string RunAt, string HubMachine, string PortNumber)
        {
            Dictionary<string, string> values = new Dictionary<string, string>();
            StreamWriter wrt = null;
            try
            {
                GenericClass gc = new GenericClass();
                JToken MainTestCase = new JArray();
                JToken TestibteratePointsforTest = new JArray();
                JToken lstTestData = new JArray();
                JToken lstORData = new JArray();
                JObject O_AI_MainOR = new JObject();
                MainTestCase = gc.AS_GetJsonArray(testscriptPath);
                if (MainTestCase.Count() == 0) { values.Add("status", "FAIL"); values.Add("htmlPath", ""); return values; }
                // The paths are built by plain concatenation, so ORPath, DatasheetPath and
                // ReportPath must already end with a directory separator.
                string ORPathFile = (ORPath + @"OR.json");
                lstORData = gc.AS_GetJsonArray(ORPathFile);
                // A missing AI_OR.json or invalid JSON throws here, and the catch block below
                // turns that into a FAIL result with an empty report path.
                O_AI_MainOR = JObject.Parse(File.ReadAllText((ORPath + @"AI_OR.json")));
                string Browser = browserName;
                string commonDatasheeetpath = (DatasheetPath + @"CommonTestData.json");
                lstTestData = gc.AS_GetCommonTestDataArray(commonDatasheeetpath, Env);
                if (lstTestData.Count() == 0) { values.Add("status", "FAIL"); values.Add("htmlPath", ""); values.Add("testRunDuration", "00:00:00"); return values; }
                string applicationURL = lstTestData["ApplicationURL"].ToString();
                // These are static fields, so the browser name and URL they hold apply to the
                // whole process until the next run overwrites them.
                KeyWordClass.Browsername = Browser;
                KeyWordClass.ApplicationURl = applicationURL;
                // Defaults to a single run when no iteration rows are found for this module and
                // test ID; otherwise the test runs once per row returned.
                int iLoopCoint = 1;
                TestibteratePointsforTest = gc.AS_TestIterationCoint(DatasheetPath, Env, Module, TestID);
                if (TestibteratePointsforTest.Count() > 0)
                {
                    iLoopCoint = TestibteratePointsforTest.Count();
                }
                string htmlReportPath = "";
                // Each run gets its own folder under ReportPath, by date, then module, then test
                // ID, then 12-hour clock time. For example, module "Login" and test "TC01" at
                // 02:05:09 PM end in Login\TC01\02-05-09-PM\.
                string path = (ReportPath + DateAndTime.DateString + @"\" + Module + @"\" + TestID + @"\" + DateAndTime.Now.ToString("hh-mm-ss-tt") + @"\");

                if (!Directory.Exists(path))
                {
                    Thread.Sleep(1000);
                    Directory.CreateDirectory(path);
                }
                string _MainReportPath = path;
                htmlReportPath = path + TestID + ".html";
                // A single writer serves all iterations, so every header, step and end-of-case
                // block lands in the same TestID.html file.
                wrt = new StreamWriter(htmlReportPath);
                string StartTime = "";
                string EndTime = "";
                // Carried across iterations: it is passed into each script execution and replaced
                // by the value that call returns, so one failing iteration makes the whole run
                // FAIL.
                int iTotalFailStepCount = 0;
                for (int vTestCount = 0; vTestCount < iLoopCoint; vTestCount++)
                {
                    int iPassStepCount = 0;
                    int iFailStepCount = 0;

                    Dictionary<string, int> RetunrValues = new Dictionary<string, int>();
                    gc.CreateHTMlHeaderNew(Env, TestName, Module, TestID, vTestCount, ReportPath, applicationURL, Browser, htmlReportPath, wrt);
                    // StartTime and EndTime are overwritten on each pass, so the reported duration
                    // covers only the last iteration that ran.
                    StartTime = System.DateTime.Now.ToString();
                    var driver = gc.OpenBrowser(RunAt, browserName, HubMachine, PortNumber);
                    if (driver == null)
                    {
                        // With no driver, the run records one failed launch step, sets the total
                        // fail count to 1 so the result is FAIL, and closes the test case. The
                        // break then skips any remaining iterations.
                        gc.ReportStepNew(ScreenShotOption, "1", "1", "Launch Browser " + browserName, "Please check browser version ,browser driver exe version or Please check selenium grid configuration.", "Fail", _MainReportPath, wrt, driver, null);
                        EndTime = System.DateTime.Now.ToString();
                        iPassStepCount = 0;
                        iFailStepCount = 1;
                        iTotalFailStepCount = 1;
                        gc.EndTestCase(wrt, vTestCount + 1, StartTime, EndTime, iPassStepCount, iFailStepCount, driver, Browser);
                        break;
                    }
                    // The returned dictionary must contain the keys iPassStepCount, iFailStepCount
                    // and TotalFailStepCount, which are read straight back below.
                    RetunrValues = gc.ExecuteTestSctiptBasedonLine(MainTestCase, lstTestData, TestibteratePointsforTest, TestID, vTestCount.ToString(), Env, ScreenShotOption, lstORData, _MainReportPath, wrt, iFailStepCount, iPassStepCount, iTotalFailStepCount, driver, O_AI_MainOR);
                    iPassStepCount = RetunrValues["iPassStepCount"];
                    iFailStepCount = RetunrValues["iFailStepCount"];
                    iTotalFailStepCount = RetunrValues["TotalFailStepCount"];
                    EndTime = System.DateTime.Now.ToString();
                    gc.EndTestCase(wrt, vTestCount + 1, StartTime, EndTime, iPassStepCount, iFailStepCount, driver, Browser);
                }
                // The footer is written once, after all iterations.
                gc.NewCreateHTMLFooterReport(wrt);
                if (iTotalFailStepCount == 0)
                {
                    values.Add("status", "PASS"); values.Add("htmlPath", htmlReportPath); values.Add("testRunDuration", gc.GetTimeDiffernce(StartTime, EndTime)); return values;
                }
                else
                {
                    values.Add("status", "FAIL"); values.Add("htmlPath", htmlReportPath); values.Add("testRunDuration", gc.GetTimeDiffernce(StartTime, EndTime)); return values;
                }
            }
            catch (Exception)
            {
                // Any exception from loading, reporting or execution ends up here. The writer is
                // closed, and control falls through to the FAIL result below with an empty report
                // path and a zero duration.
                if (wrt != null) { wrt.Close(); }
            }
            values.Add("status", "FAIL"); values.Add("htmlPath", ""); values.Add("testRunDuration", "00:00:00");
            return values;
        }
    }
}
