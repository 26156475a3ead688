/*
 * Runs automated tests and reports on them over HTTP. A parameterless GET maps each module under
 * WEB\Modules to its test cases as [{TestID, TestName}], a GET with run settings executes one
 * script through ScriptExecutionFlow.AutomationExecutionScriptFlow, a GET with a delay only
 * sleeps, and POST writes an HTML suite summary through GenericClass.CreateTestSuiteSummaryReports
 * and may email it. The execution nature picks the report folder: "debugging" uses
 * Reports\LocalExecution\<clientmachineid>, and "functional" uses the Reports folder itself. Local
 * report paths under Reports are rewritten onto the ReportPublishURL setting before being
 * returned, and the JSON replies carry status 200 with PASS or FAIL in the body.
 */
using System;
using System.Text.RegularExpressions;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Web;
using System.Web.Http;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using AutomationStudioAPI.Models;
using System.IO;

namespace AutomationStudioAPI.Controllers
{
    public class executionController : ApiController
    {
        /// <summary>
        /// Same root as the other controllers: RectjsDir plus WEB\, so Reports, Modules, OR and
        /// TestData sit side by side under it.
        /// </summary>
        public static string dirpath = System.Web.Configuration.WebConfigurationManager.AppSettings["RectjsDir"] + "WEB\\";
        /// <summary>
        /// URL prefix that replaces the local Reports folder path when a report location is
        /// returned to the client.
        /// </summary>
        public static string WebServerReportsPath = System.Web.Configuration.WebConfigurationManager.AppSettings["ReportPublishURL"]; 

        /// <summary>
        /// A test case whose latest-file lookup throws is skipped, and a module appears in the
        /// result only if at least one of its test cases was read. If listing Modules itself fails,
        /// the object built up to that point is returned.
        /// </summary>
        public HttpResponseMessage Get()
        {
            AutomationStudioAPI.Models.AutomationStudio automationObject = new AutomationStudioAPI.Models.AutomationStudio();
            JObject mainjsonobject = new JObject();
            Dictionary<string, string> output = new Dictionary<string, string>();
            try
            {
                string componentPath = dirpath + "Modules";

                DirectoryInfo d = new DirectoryInfo(componentPath);
                foreach (var dir in d.GetDirectories())
                {
                    string componentname = dir.Name;
                    JArray jsonarray = new JArray();
                    DirectoryInfo sysmodulepath = new DirectoryInfo(componentPath + "\\" + componentname);
                    DirectoryInfo[] testcaseid = sysmodulepath.GetDirectories();
                    for (int i = 0; i < testcaseid.Length; i++)
                    {
                        try
                        {
                            string id = testcaseid[i].Name;
                            // The test name is the newest file's name with ".json" removed, the
                            // same rule the rename actions use.
                            string name = automationObject.GetLatestFilefromFolder(componentPath + "\\" + componentname + "\\" + testcaseid[i].Name);
                            name = name.Replace(".json", "");
                            jsonarray.Add(new JObject { { "TestID", id }, { "TestName", name } });
                        }
                        catch (Exception ex)
                        { }
                    }
                    if (jsonarray.Count > 0)
                    {
                        mainjsonobject[componentname] = jsonarray;
                    }
                }
            }
            catch (Exception ex)
            {
            }
            return Request.CreateResponse(HttpStatusCode.OK, mainjsonobject, "application/json");
        }

        /// <summary>
        /// GET API/EXECUTION
        /// </summary>
        /// <returns></returns>
        public HttpResponseMessage Get(string module, string testid, string testcasename, string env, string browser, string runat, string screenshot, string hubmachine, string portnumber, string executionnature, string clientmachineid)
        {
            // Runs the script ...\Modules\<module>\<testid>\<testcasename>.json with the given
            // environment, browser, hub, port and screenshot settings, passing the OR and TestData
            // folders, and returns its status, report URL and duration. A null executionnature or
            // any exception from the run gives FAIL with an empty path and "00:00:00".
            AutomationStudioAPI.Models.AutomationStudio automationObject = new AutomationStudioAPI.Models.AutomationStudio();
            AutomationStudioAPI.Models.ScriptExecutionFlow ExecutionScriptFlow = new AutomationStudioAPI.Models.ScriptExecutionFlow();
            JObject output = new JObject();
            GenericClass genericObject = new GenericClass();
            try
            {
                string runReportpath = "";
                string reportPath = dirpath + "Reports\\";

                //String Path of the Reports
                switch (executionnature.Trim().ToLower())
                {
                    // Matching is on the trimmed, lower-cased value, so "Debugging " selects this
                    // branch; any other value returns FAIL before anything runs.
                    case ("debugging"):
                        // clientmachineid is placed into the path unchecked here; the
                        // IsInsideFolder test below decides whether it is accepted.
                        runReportpath = dirpath + "Reports\\LocalExecution\\" + clientmachineid + "\\";
                        break;

                    case ("functional"):
                        runReportpath = dirpath + "Reports\\";
                        break;

                    default:

                        output["status"] = "FAIL";
                        output["htmlPath"] = "";
                        output["testRunDuration"] = "00:00:00";
                        return Request.CreateResponse(HttpStatusCode.OK, output, "application/json");
                }

                //Path of all the data
                string ORPath = dirpath + "OR\\";
                string TestDataPath = dirpath + "TestData\\";
                string testfilepath = dirpath + "Modules\\" + module + "\\" + testid + "\\" + testcasename + ".json";
                // Three conditions must hold before running: the report folder resolves under
                // Reports (a clientmachineid of "..\..\x" fails), the script file resolves under
                // Modules, and that file exists.
                if (!IsInsideFolder(runReportpath, reportPath) || !IsInsideFolder(testfilepath, dirpath + "Modules") || !File.Exists(testfilepath))
                {
                    output["status"] = "FAIL";
                    output["htmlPath"] = "";
                    output["testRunDuration"] = "00:00:00";
                    return Request.CreateResponse(HttpStatusCode.OK, output, "application/json");
                }

                Dictionary<string, string> responseoutput = new Dictionary<string, string>();
                // The flow's dictionary must contain status, htmlPath and testRunDuration; a
                // missing key throws and the catch answers FAIL.
                responseoutput = ExecutionScriptFlow.AutomationExecutionScriptFlow(TestDataPath, env, module, testid, testcasename, runReportpath, testfilepath, browser, ORPath, screenshot, runat, hubmachine, portnumber);
                string testRunDuration = responseoutput["testRunDuration"];
                string testRunPath = responseoutput["htmlPath"];
                // Only report paths containing the local Reports folder, compared
                // case-sensitively, are translated: with WebServerReportsPath P,
                // ...\WEB\Reports\LocalExecution\PC1\run.html becomes P followed by
                // LocalExecution/PC1/run.html. Other paths are returned as the flow gave them.
                if (testRunPath.Contains(reportPath))
                {
                    testRunPath = testRunPath.Replace(reportPath, WebServerReportsPath);
                    testRunPath = testRunPath.Replace(@"\", "/");
                }
                output["status"] = responseoutput["status"];
                output["htmlPath"] = testRunPath;
                output["testRunDuration"] = testRunDuration;
                return Request.CreateResponse(HttpStatusCode.OK, output, "application/json");
            }
            catch (Exception ex)
            {
                // Also reached for a null executionnature, since Trim on null throws.
                output["status"] = "FAIL";
                output["htmlPath"] = "";
                output["testRunDuration"] = "00:00:00";
            }
            return Request.CreateResponse(HttpStatusCode.OK, output, "application/json");
        }

        /// <summary>
        /// GET API/EXECUTION/{DELAY}
        /// </summary>
        /// <param name="delay"></param>
        /// <returns></returns>
        public HttpResponseMessage Get(string delay)
        {
            // Blocks the request thread for delay milliseconds and then answers PASS. A null delay
            // converts to 0; text that Convert.ToInt32 rejects, or a negative value other than -1,
            // throws in both attempts and is ignored, so the reply is PASS either way. A value of
            // -1 makes Thread.Sleep wait without end.
            JObject output = new JObject();
            try
            {
                Thread.Sleep(Convert.ToInt32(delay));
            }
            catch (Exception ex)
            {
                try
                {
                    Thread.Sleep(Convert.ToInt32(delay));
                }
                catch (Exception dx)
                { }
            }
            output["success"] = "PASS";
            return Request.CreateResponse(HttpStatusCode.OK, output, "application/json");
        }

        /// <summary>
        /// Writes an HTML suite summary for env from the posted JSON and, when EmailOption is
        /// "yes", emails it with pass and fail counts. The body holds the run results keyed "1",
        /// "2", ... plus EmailOption and, for email, the sender address and password, receiver,
        /// Browser, StartTime and EndTime. A null body makes json.ToString throw and the reply is
        /// FAIL.
        /// </summary>
        public HttpResponseMessage Post(string env, string executionnature, string clientmachineid , [FromBody]JObject json)
        {
            AutomationStudioAPI.Models.AutomationStudio automationObject = new AutomationStudioAPI.Models.AutomationStudio();
            //trim the input
            JObject output = new JObject();
            try
            {
                string input = json.ToString();
                if (input.Contains("\\"))
                {
                    input = GenericClass.PostedText(input);
                }
                // Line breaks are removed first, then the regex drops escaped \r and \n pairs
                // while keeping \\. Matching runs left to right, so in the text \\n the pair \\ is
                // consumed first and the n survives.
                input = input.Replace(Environment.NewLine, "")
                                         .Replace("\r\n", "")
                                         .Replace("\r", "")
                                         .Replace("\n", "");
                // Escaped line ends in values are dropped; an escaped backslash is kept as it is.
                input = Regex.Replace(input, @"\\[\\rn]", m => m.Value == @"\\" ? m.Value : "");
                GenericClass genericObject = new GenericClass();
                string suitereportfolderpath = "";
                string reportspath = "";
                string reportPath = dirpath + "Reports\\";

                //String Path of the Reports
                switch(executionnature.Trim().ToLower())
                {
                    // There is no default branch: any other executionnature leaves both paths
                    // empty, the test below hands "" to Path.GetFullPath, which throws, and the
                    // outer catch answers FAIL.
                    case ("debugging"):
                        suitereportfolderpath = dirpath + "Reports\\LocalExecution\\" + clientmachineid + "\\TestSuiteSummaryfile\\";
                        reportspath = dirpath + "Reports\\LocalExecution\\" + clientmachineid + "\\TestSuiteSummaryfile\\" + env + "\\";
                        break;

                    case ("functional"):
                        suitereportfolderpath = dirpath + "Reports\\TestSuiteSummaryfile\\" ;
                        reportspath = dirpath + "Reports\\TestSuiteSummaryfile\\" + env + "\\";
                        break;

                }

                // Keeps clientmachineid inside Reports and env inside the summary folder, e.g. env
                // "..\..\x" fails the second test.
                if (!IsInsideFolder(suitereportfolderpath, reportPath) || !IsInsideFolder(reportspath, suitereportfolderpath))
                {
                    output["success"] = "FAIL";
                    output["testSuitePath"] = "";
                    output["servermessage"] = "Unable To create Test suite Summary File";
                    return Request.CreateResponse(HttpStatusCode.OK, output, "application/json");
                }

                // Both the summary folder and its env subfolder are created before the report is
                // written; the HTML file itself goes into the summary folder, and the env folder
                // is passed to the report builder separately.
                genericObject.CreateDirectory(suitereportfolderpath);
                genericObject.CreateDirectory(reportspath);

                JObject summaryObject = JObject.Parse(input);
                StreamWriter html = null;
                string testsummaryfilename = "";

                //creating file name with timestamp
                string Timestamp = DateTime.Now.ToString("HH-mm-ss-tt");
                // The name has the form TestSummary_<env>_<MM-dd-yyyy>_<HH-mm-ss-tt>.html, with a
                // 24-hour hour plus the AM/PM marker. Two posts for the same env in the same
                // second get the same name, and the later one overwrites the file.
                string todayDate = DateTime.Now.ToString("MM-dd-yyyy");
                testsummaryfilename = "TestSummary" + "_" + env + "_" + todayDate + "_" + Timestamp + ".html";
                // The folder path already ends with a backslash, so this leaves a doubled
                // separator, which GetFullPath folds away in the test below.
                string FileWritePath = suitereportfolderpath + '\\' + testsummaryfilename;
                if (!IsInsideFolder(FileWritePath, suitereportfolderpath))
                {
                    output["success"] = "FAIL";
                    output["testSuitePath"] = "";
                    output["servermessage"] = "Unable To create Test suite Summary File";
                    return Request.CreateResponse(HttpStatusCode.OK, output, "application/json");
                }
                // The writer is opened here, filled by CreateTestSuiteSummaryReports, and closed
                // only after the link is worked out.
                html = new System.IO.StreamWriter(FileWritePath);

                string hrefpath = genericObject.CreateTestSuiteSummaryReports(suitereportfolderpath, env, summaryObject, reportspath ,html, testsummaryfilename);
                string emailpath = FileWritePath;
                // Whenever the written file's path contains the local Reports folder, the link is
                // rebuilt from that path the same way as in the run GET, replacing the one the
                // report builder returned.
                if (FileWritePath.Contains(reportPath))
                {
                    hrefpath = FileWritePath.Replace(reportPath, WebServerReportsPath);
                    hrefpath = hrefpath.Replace(@"\", "/");
                }

                try
                {
                    // Close writes out the buffered HTML and releases the file before its local
                    // path goes to SendEmail; an exception from Close or Flush is ignored.
                    html.Close();
                    html.Flush();
                }
                catch (Exception ex)
                {
                    //ignore to catch
                }

                // Check for Email Option from the request body
                string emailoption = summaryObject["EmailOption"].ToString();
                // EmailOption is required: if the property is missing, ToString throws and the
                // reply is FAIL even though the summary file has already been written. Matching
                // "yes" ignores case.
                if (emailoption.ToLower().Equals("yes"))
                {
                    string SenderEmailAddress = summaryObject["FormEmailAddress"].ToString();
                    string SenderEmailPassword = summaryObject["FEmailPassword"].ToString();
                    string receiverEmailAddress = summaryObject["ReceiverEmailAddress"].ToString();
                    string Browser = summaryObject["Browser"].ToString();

                    //get the time
                    string starttime = summaryObject["StartTime"].ToString();
                    string endtime = summaryObject["EndTime"].ToString();
                    // Duration comes from GenericClass.GetTimeDiffernce over the posted start and
                    // end times.
                    string tRduration = genericObject.GetTimeDiffernce(starttime, endtime);
                    string configpath = dirpath + "TestData\\Configuration.json";
                    // TestData\Configuration.json must exist and hold ReportingHeaderName;
                    // otherwise the reply is FAIL after the file was written.
                    string configcontent = System.IO.File.ReadAllText(configpath);
                    JObject configobject = JObject.Parse(configcontent);
                    string reportingHeaderName = configobject["ReportingHeaderName"].ToString();


                    int passcount = 0;
                    int failcount = 0;


                    // Counts results keyed "1" up to the number of properties in the body. That
                    // number also includes the non-result fields, so the surplus keys are absent,
                    // and their lookups throw and are skipped. Any status other than "pass", in
                    // any case, counts as a failure. E.g. results "1" PASS and "2" Failed among 10
                    // properties give passcount 1 and failcount 1, with keys "3" to "10" skipped.
                    for (int i = 1; i <= summaryObject.Count; i++)
                    {
                        try
                        {
                            string statuscheck = summaryObject[i.ToString()]["status"].ToString();
                            if (statuscheck.ToLower().Equals("pass"))
                            {
                                passcount++;
                            }
                            else
                            {
                                failcount++;
                            }
                        }
                        catch (Exception ex)
                        { }
                    }


                    // SendEmail receives the local file path, not the published URL.
                    genericObject.SendEmail(SenderEmailAddress, SenderEmailPassword, emailpath, receiverEmailAddress, Browser, env, tRduration, passcount, failcount, reportingHeaderName);
                }


                output["success"] = "PASS";
                output["servermessage"] = "TestSuite report is successfully created.";
                output["testSuitePath"] = hrefpath;
                return Request.CreateResponse(HttpStatusCode.OK, output, "application/json");
            }
            catch (Exception ex)
            { }
            // Reached only when the outer try throws.
            output["success"] = "FAIL";
            output["testSuitePath"] = "";
            output["servermessage"] = "Unable To create Test suite Summary File";
            return Request.CreateResponse(HttpStatusCode.OK, output, "application/json");
        }

        // PUT api/<controller>/5
        public void Put(int id, [FromBody]string value)
        {
        }

        // DELETE api/<controller>/5
        public void Delete(int id)
        {
        }

        /// <summary>
        /// Same containment check as in the other controllers: both paths are resolved with
        /// GetFullPath, and the path must begin with the base plus a separator, compared without
        /// regard to case.
        /// </summary>
        private static bool IsInsideFolder(string path, string baseFolder)
        {
            string root = Path.GetFullPath(baseFolder).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            return Path.GetFullPath(path).StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }
    }
}
