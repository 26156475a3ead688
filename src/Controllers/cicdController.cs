/*
 * Exposes Web API actions that store test suites as JSON files under the WEB\TestSuite folder and
 * run them for CI/CD. Named suite files hold four email fields plus a TestSuite array, while
 * RegressionSuite.json holds a TestSuite array that the regression actions append to or edit in
 * place. Each write action reparses the posted body with the GenericClass helpers, reads or
 * creates the file, and rewrites it whole as indented JSON. The run action reads a suite, checks
 * the grid hub through this same API, executes the scripts, posts the results back and returns
 * them. Every HttpResponseMessage built here carries status 200, with the outcome reported in the
 * JSON body.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using System.Web.Configuration;
using System.Web.Http;

namespace AutomationStudioAPI.Controllers
{
    public class cicdController : ApiController
    {
        /// <summary>
        /// Built once from the RectjsDir setting with WEB\ appended directly, so the setting needs
        /// its own trailing separator; if the setting is absent, the null concatenates as empty and
        /// the path becomes the relative "WEB\". Every file path below starts from this value.
        /// </summary>
        public static string dirpath = WebConfigurationManager.AppSettings["RectjsDir"] + "WEB\\";
        /// <summary>
        /// Lists suite names from the TestSuite folder as a JSON object keyed by position, leaving
        /// out RegressionSuite; an absent folder gives an empty object.
        /// </summary>
        public HttpResponseMessage Get()
        {
            Newtonsoft.Json.Linq.JObject responseJson = new Newtonsoft.Json.Linq.JObject();
            try
            {
                GenericClass common = new GenericClass();
                string testsuitepath = dirpath + "TestSuite\\";

                if (System.IO.Directory.Exists(testsuitepath))
                {
                    List<string> list = common.GetAllFileNameFromFolderByOrder(testsuitepath);
                    for (int i = 0; i < list.Count; i++)
                    {
                        if (list[i].ToLower().Contains(".json"))
                        {
                            string suitename = list[i].Replace(".json", "");
                            if (suitename != "RegressionSuite")
                            {
                                // Keys are 1-based positions in the full folder listing, so
                                // skipped entries leave gaps: for a.json, RegressionSuite.json,
                                // notes.txt, b.json the result is {"1":"a","4":"b"}.
                                responseJson[(i + 1).ToString()] = list[i].Replace(".json", "");
                            }
                        }

                    }

                }

            }
            catch (Exception ex)
            {
                responseJson["success"] = false;
                responseJson["servermessage"] = "Unable to list Test Suite files because of " + ex.Message;
            }

            return Request.CreateResponse(HttpStatusCode.OK, responseJson, "application/json");
        }

        /// <summary>
        /// Returns the stored suite object without its FEmailPassword field; an absent folder or
        /// file, a name resolving outside TestSuite, or any read or parse exception all yield an
        /// empty JSON array instead.
        /// </summary>
        public HttpResponseMessage Get(string TestSuiteName)
        {
            Newtonsoft.Json.Linq.JArray arra = new Newtonsoft.Json.Linq.JArray();
            Newtonsoft.Json.Linq.JObject responseJson = new Newtonsoft.Json.Linq.JObject();
            try
            {
                GenericClass common = new GenericClass();
                string testsuitepath = dirpath + "TestSuite\\";

                if (System.IO.Directory.Exists(testsuitepath))
                {
                    string fpath = testsuitepath + TestSuiteName + ".json";
                    // Containment is checked before existence, so a name such as
                    // "..\TestData\Configuration" resolves outside TestSuite and is refused even
                    // though that file exists.
                    if (IsInsideFolder(testsuitepath, fpath) && System.IO.File.Exists(fpath))
                    {
                        Newtonsoft.Json.Linq.JObject testsuite = Newtonsoft.Json.Linq.JObject.Parse(System.IO.File.ReadAllText(fpath));
                        testsuite.Remove("FEmailPassword");
                        return Request.CreateResponse(HttpStatusCode.OK, testsuite, "application/json");
                    }
                }

            }
            catch (Exception ex)
            {

            }

            return Request.CreateResponse(HttpStatusCode.OK, arra, "application/json");
        }

        /// <summary>
        /// Saves a named suite. The body must reduce to a JSON array; the first element carrying
        /// EmailOption supplies the four email fields and every other element goes into the
        /// TestSuite array. An existing file with that name is replaced whole.
        /// </summary>
        public HttpResponseMessage Post(string SuiteName, [FromBody] Newtonsoft.Json.Linq.JObject json)
        {
            Newtonsoft.Json.Linq.JObject responseJson = new Newtonsoft.Json.Linq.JObject();
            Newtonsoft.Json.Linq.JObject final_response = new Newtonsoft.Json.Linq.JObject();
            GenericClass common = new GenericClass();

            string emailoption = "";
            string sendermail = "";
            string sender_password = "";
            string rec_email_address = "";

            string dir_to_save_file = dirpath + "TestSuite\\" + SuiteName.Trim() + ".json";
            try
            {
                if (!IsInsideFolder(dirpath + "TestSuite\\", dir_to_save_file))
                {
                    responseJson["success"] = false;
                    responseJson["servermessage"] = "Test Suite name is not valid.";
                    return Request.CreateResponse(HttpStatusCode.OK, responseJson, "application/json");
                }

                string input = json.ToString();
                if (input.Contains("\\"))
                {
                    input = GenericClass.PostedText(input);
                }

                input = common.ConvertJsoninactualFormat(input);
                // When the converted text starts with two quote characters, a fixed 12 leading and
                // 7 trailing characters are dropped and the remainder is wrapped in brackets so it
                // parses as an array; the other actions below repeat this step.
                if (input.StartsWith("\"\""))
                {
                    input = input.Substring(12);
                    input = input.Substring(0, input.Length - 7);
                    input = "[" + input + "]";
                }

                Newtonsoft.Json.Linq.JArray jsonData = new Newtonsoft.Json.Linq.JArray();
                bool found = false;
                int index_val = 0;
                try
                {
                    jsonData = Newtonsoft.Json.Linq.JArray.Parse(input);
                    // A missing EmailOption key makes the indexer return null, so ToString throws
                    // and the catch moves on to the next element; for [{TestID},{EmailOption}] the
                    // loop stops with index_val 1.
                    for (int i = 0; i < jsonData.Count; i++)
                    {
                        try
                        {
                            string email_option = jsonData[i]["EmailOption"].ToString();
                            found = true;
                            index_val = i;
                            break;
                        }
                        catch (Exception ex)
                        {

                        }
                    }

                    if (!found)
                    {
                        responseJson["success"] = false;
                        responseJson["servermessage"] = "Email option does not exist in post body.";
                        return Request.CreateResponse(HttpStatusCode.OK, responseJson, "application/json");
                    }

                    // The other three keys must also be present on that element, otherwise the
                    // exception lands in the catch below and the format message is returned.
                    emailoption = jsonData[index_val]["EmailOption"].ToString();
                    sendermail = jsonData[index_val]["FormEmailAddress"].ToString();
                    sender_password = jsonData[index_val]["FEmailPassword"].ToString();
                    rec_email_address = jsonData[index_val]["ReceiverEmailAddress"].ToString();

                    final_response["EmailOption"] = emailoption;
                    final_response["FormEmailAddress"] = sendermail;
                    final_response["FEmailPassword"] = sender_password;
                    final_response["ReceiverEmailAddress"] = rec_email_address;

                    // Removing the email element keeps the remaining order: with three elements
                    // and the email one at index 1, TestSuite gets elements 0 and 2.
                    jsonData.RemoveAt(index_val);

                    final_response["TestSuite"] = jsonData;
                }
                catch (Exception ex)
                {
                    responseJson["success"] = false;
                    responseJson["servermessage"] = "Test case information is not in correct format, Please check Test suite.";
                    return Request.CreateResponse(HttpStatusCode.OK, responseJson, "application/json");
                }
                // Creating the file is attempted on its own so that an unwritable folder reports a
                // distinct message; the WriteAllText below then replaces the "{}" content.
                if (!System.IO.File.Exists(dir_to_save_file))
                {
                    try
                    {
                        StreamWriter sw = new StreamWriter(dir_to_save_file);
                        sw.Write("{}");
                        sw.Close();
                        Thread.Sleep(2000);
                    }
                    catch (Exception ss)
                    {
                        responseJson["success"] = false;
                        responseJson["servermessage"] = "Unable to create new Test Suite file on server.";
                        return Request.CreateResponse(HttpStatusCode.OK, responseJson, "application/json");
                    }
                }
                string content = Newtonsoft.Json.JsonConvert.SerializeObject(final_response, Newtonsoft.Json.Formatting.Indented);
                System.IO.File.WriteAllText(dir_to_save_file, content);
                responseJson["success"] = true;
                responseJson["servermessage"] = "Test Suite file is successfully Created/Updated.";
                return Request.CreateResponse(HttpStatusCode.OK, responseJson, "application/json");
            }
            catch (Exception ex)
            {
                responseJson["success"] = false;
                responseJson["servermessage"] = "Test case information is not in correct format, Please check Test suite.";
            }
            return Request.CreateResponse(HttpStatusCode.OK, responseJson, "application/json");
        }

        /// <summary>
        /// Appends one test case to RegressionSuite.json; the body must parse as a single JSON
        /// object or the format message is returned.
        /// </summary>
        public HttpResponseMessage Post([FromBody] Newtonsoft.Json.Linq.JObject json)
        {
            Newtonsoft.Json.Linq.JObject responseJson = new Newtonsoft.Json.Linq.JObject();
            GenericClass common = new GenericClass();
            string dir_to_save_file = dirpath + "TestSuite\\RegressionSuite.json";
            try
            {
                string input = json.ToString();
                if (input.Contains("\\"))
                {
                    input = GenericClass.PostedText(input);
                }

                input = common.ConvertJsoninactualFormat(input);
                if (input.StartsWith("\"\""))
                {
                    input = input.Substring(12);
                    input = input.Substring(0, input.Length - 7);
                    input = "[" + input + "]";
                }

                Newtonsoft.Json.Linq.JObject test_case = new Newtonsoft.Json.Linq.JObject();
                try
                {
                    test_case = Newtonsoft.Json.Linq.JObject.Parse(input);
                }
                catch (Exception ex)
                {
                    responseJson["success"] = false;
                    responseJson["servermessage"] = "Test case information is not in correct format, Please check Test suite.";
                    return Request.CreateResponse(HttpStatusCode.OK, responseJson, "application/json");
                }


                // A missing file is seeded with an empty TestSuite array, so on first use the read
                // and the TestSuite lookup below succeed and the new case becomes entry 0.
                if (!System.IO.File.Exists(dir_to_save_file))
                {
                    try
                    {
                        StreamWriter sw = new StreamWriter(dir_to_save_file);
                        sw.Write("{\"TestSuite\":[]}");
                        sw.Close();
                        Thread.Sleep(2000);
                    }
                    catch (Exception ss)
                    {
                        responseJson["success"] = false;
                        responseJson["servermessage"] = "Unable to create new RegressionSuite  file on server.";
                        return Request.CreateResponse(HttpStatusCode.OK, responseJson, "application/json");
                    }
                }

                Newtonsoft.Json.Linq.JObject suite = Newtonsoft.Json.Linq.JObject.Parse(System.IO.File.ReadAllText(dir_to_save_file));

                Newtonsoft.Json.Linq.JArray array = Newtonsoft.Json.Linq.JArray.Parse(suite["TestSuite"].ToString());

                // The new case goes last: a suite with two entries has three after this, the
                // posted one at index 2.
                array.Add(test_case);

                suite["TestSuite"] = array;

                string content = Newtonsoft.Json.JsonConvert.SerializeObject(suite, Newtonsoft.Json.Formatting.Indented);
                System.IO.File.WriteAllText(dir_to_save_file, content);
                responseJson["success"] = true;
                responseJson["servermessage"] = "New test case is successfully added in regression suite.";
                return Request.CreateResponse(HttpStatusCode.OK, responseJson, "application/json");
            }
            catch (Exception ex)
            {
                responseJson["success"] = false;
                responseJson["servermessage"] = "Test case information is not in correct format, Please check Test suite.";
            }
            return Request.CreateResponse(HttpStatusCode.OK, responseJson, "application/json");

        }

        /// <summary>
        /// Renames a module in every regression entry whose Module matches oldModuleName.
        /// </summary>
        public HttpResponseMessage Post(string oldModuleName, string NewModuleName, [FromBody] Newtonsoft.Json.Linq.JObject json)
        {
            Newtonsoft.Json.Linq.JObject responseJson = new Newtonsoft.Json.Linq.JObject();
            GenericClass common = new GenericClass();
            string mod_file = dirpath + "TestSuite\\RegressionSuite.json";
            try
            {
                string input = json.ToString();
                if (input.Contains("\\"))
                {
                    input = GenericClass.PostedText(input);
                }

                input = common.ConvertJsoninactualFormat(input);
                if (input.StartsWith("\"\""))
                {
                    input = input.Substring(12);
                    input = input.Substring(0, input.Length - 7);
                    input = "[" + input + "]";
                }

                Newtonsoft.Json.Linq.JObject modules = new Newtonsoft.Json.Linq.JObject();
                // The body must parse as a JSON object, otherwise the call stops here before the
                // suite file is read.
                try
                {
                    modules = Newtonsoft.Json.Linq.JObject.Parse(input);
                }
                catch (Exception ex)
                {
                    responseJson["success"] = false;
                    responseJson["servermessage"] = "Module information is not in correct format, Please check test data.";
                    return Request.CreateResponse(HttpStatusCode.OK, responseJson, "application/json");
                }

                // RegressionSuite.json must already exist; if it does not, the read throws and the
                // outer catch returns the exception message.
                Newtonsoft.Json.Linq.JObject suite = Newtonsoft.Json.Linq.JObject.Parse(System.IO.File.ReadAllText(mod_file));

                Newtonsoft.Json.Linq.JArray array = Newtonsoft.Json.Linq.JArray.Parse(suite["TestSuite"].ToString());

                for (int i = 0; i < array.Count; i++)
                {
                    // Both sides are trimmed and lowercased, so " Login " matches "login" and
                    // "LOGIN" alike, and every match is renamed. An entry without a Module key
                    // throws here, and since the write comes after the loop, the file stays
                    // untouched.
                    if (array[i]["Module"].ToString().Trim().ToLower().Equals(oldModuleName.Trim().ToLower()))
                    {
                        array[i]["Module"] = NewModuleName;
                    }
                }

                suite["TestSuite"] = array;

                string content = Newtonsoft.Json.JsonConvert.SerializeObject(suite, Newtonsoft.Json.Formatting.Indented);
                System.IO.File.WriteAllText(mod_file, content);
                responseJson["success"] = true;
                responseJson["servermessage"] = "Module Name is successfully updated in regression suite.";
                return Request.CreateResponse(HttpStatusCode.OK, responseJson, "application/json");

            }
            catch (Exception ex)
            {
                responseJson["success"] = false;
                responseJson["servermessage"] = "Json Data is not in correct format or " + ex.Message;
            }
            return Request.CreateResponse(HttpStatusCode.OK, responseJson, "application/json");

        }

        /// <summary>
        /// Sets a new TestID and TestCaseName on the regression entry matching both modulename and
        /// testid, compared trimmed and case-insensitively.
        /// </summary>
        public HttpResponseMessage Post(string modulename, string testid, string newtestid, string newtestcaseName, [FromBody] Newtonsoft.Json.Linq.JObject json)
        {
            Newtonsoft.Json.Linq.JObject responseJson = new Newtonsoft.Json.Linq.JObject();
            GenericClass common = new GenericClass();
            string mod_file = dirpath + "TestSuite\\RegressionSuite.json";
            try
            {
                string input = json.ToString();
                if (input.Contains("\\"))
                {
                    input = GenericClass.PostedText(input);
                }

                input = common.ConvertJsoninactualFormat(input);
                if (input.StartsWith("\"\""))
                {
                    input = input.Substring(12);
                    input = input.Substring(0, input.Length - 7);
                    input = "[" + input + "]";
                }

                Newtonsoft.Json.Linq.JObject modules = new Newtonsoft.Json.Linq.JObject();
                try
                {
                    modules = Newtonsoft.Json.Linq.JObject.Parse(input);
                }
                catch (Exception ex)
                {
                    responseJson["success"] = false;
                    responseJson["servermessage"] = "Module information is not in correct format, Please check test data.";
                    return Request.CreateResponse(HttpStatusCode.OK, responseJson, "application/json");
                }

                Newtonsoft.Json.Linq.JObject suite = Newtonsoft.Json.Linq.JObject.Parse(System.IO.File.ReadAllText(mod_file));

                Newtonsoft.Json.Linq.JArray array = Newtonsoft.Json.Linq.JArray.Parse(suite["TestSuite"].ToString());

                // The loop stops at the first match, so later duplicates keep their values; when
                // nothing matches, the file is still rewritten and success is reported.
                for (int i = 0; i < array.Count; i++)
                {
                    if (array[i]["Module"].ToString().Trim().ToLower().Equals(modulename.Trim().ToLower())
                        && array[i]["TestID"].ToString().Trim().ToLower().Equals(testid.Trim().ToLower()))
                    {
                        array[i]["TestID"] = newtestid;
                        array[i]["TestCaseName"] = newtestcaseName;
                        break;
                    }
                }

                suite["TestSuite"] = array;

                string content = Newtonsoft.Json.JsonConvert.SerializeObject(suite, Newtonsoft.Json.Formatting.Indented);
                System.IO.File.WriteAllText(mod_file, content);
                responseJson["success"] = true;
                responseJson["servermessage"] = "Test attribute is successfully updated in regression suite.";
                return Request.CreateResponse(HttpStatusCode.OK, responseJson, "application/json");

            }
            catch (Exception ex)
            {
                responseJson["success"] = false;
                responseJson["servermessage"] = "Json Data is not in correct format or " + ex.Message;
            }
            return Request.CreateResponse(HttpStatusCode.OK, responseJson, "application/json");

        }

        /// <summary>
        /// Runs a stored suite. It loads the suite, reads the hub from Configuration.json, confirms
        /// the hub through baseAPI, executes the scripts, posts the results with timing and email
        /// fields to baseAPI, and returns the results without the email fields.
        /// </summary>
        public HttpResponseMessage Get(string env, string browser, string testsuitename, string baseAPI)
        {
            Newtonsoft.Json.Linq.JObject responseJson = new Newtonsoft.Json.Linq.JObject();
            try
            {
                string testsuitepath = dirpath + "TestSuite\\" + testsuitename.Trim() + ".json";

                if (IsInsideFolder(dirpath + "TestSuite\\", testsuitepath) && System.IO.File.Exists(testsuitepath))
                {
                    Newtonsoft.Json.Linq.JArray regressionsuite = new Newtonsoft.Json.Linq.JArray();
                    try
                    {
                        Newtonsoft.Json.Linq.JObject testsuite = Newtonsoft.Json.Linq.JObject.Parse(System.IO.File.ReadAllText(testsuitepath));
                        regressionsuite = Newtonsoft.Json.Linq.JArray.Parse(testsuite["TestSuite"].ToString());
                        int iCount = regressionsuite.Count;
                        // An empty TestSuite array ends the run before any configuration or hub
                        // work.
                        if (iCount == 0)
                        {
                            responseJson["status"] = "Fail";
                            responseJson["ResponseMessage"] = "Test Suite file " + testsuitename + " does not have any test scripts.";
                            return Request.CreateResponse(HttpStatusCode.OK, responseJson, "application/json");
                        }

                        string ConfigPath = dirpath + "TestData\\Configuration.json";

                        if (!System.IO.File.Exists(ConfigPath))
                        {
                            responseJson["status"] = "Fail";
                            responseJson["ResponseMessage"] = "Configuration.json file does not exist on the server.";
                            return Request.CreateResponse(HttpStatusCode.OK, responseJson, "application/json");
                        }

                        // The time uses a 12-hour clock with an AM/PM designator under the
                        // invariant culture, so the text is the same on any server locale. It is
                        // taken before the hub check and execution, so StartTime to EndTime spans
                        // both.
                        string start_time = System.DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss tt", System.Globalization.CultureInfo.InvariantCulture);
                        Newtonsoft.Json.Linq.JObject hub_data = Newtonsoft.Json.Linq.JObject.Parse(System.IO.File.ReadAllText(ConfigPath));
                        // Configuration.json must contain HUBMachineName and HUBPort; a missing
                        // key throws and is reported through the inner catch below.
                        string hubname = hub_data["HUBMachineName"].ToString();
                        string hubport = hub_data["HUBPort"].ToString();

                        // The run is refused unless baseAPI's authority (host plus any non-default
                        // port) equals the request's Host header, so the hub, execution and result
                        // calls go back to this same API. A baseAPI that is not an absolute URI
                        // throws and is reported by the inner catch.
                        if (!new Uri(baseAPI).Authority.Equals(Request.Headers.Host, StringComparison.OrdinalIgnoreCase))
                        {
                            responseJson["status"] = "Fail";
                            responseJson["ResponseMessage"] = "Base API " + baseAPI + " is not the address of this API.";
                            return Request.CreateResponse(HttpStatusCode.OK, responseJson, "application/json");
                        }

                        string hub_url = baseAPI + "segrid?hubname=" + hubname + "&portnumber=" + hubport + "&browser=" + browser;
                        GenericClass common = new GenericClass();
                        // The same 20-character identifier goes to the execution call and to the
                        // result URL, which ties the saved results to this run.
                        string client_machine_id = common.fnGenerateRandomString(20);

                        Newtonsoft.Json.Linq.JObject checkhubexist = common.API_GetMethodWithJosnResponse(hub_url);
                        // A hub check reporting success false ends the run with that check's
                        // servermessage.
                        if (checkhubexist["success"].ToString().ToLower() == "false")
                        {
                            responseJson["status"] = "Fail";
                            responseJson["ResponseMessage"] = checkhubexist["servermessage"].ToString();
                            return Request.CreateResponse(HttpStatusCode.OK, responseJson, "application/json");
                        }

                        responseJson = common.ExecuteTestScriptForCICD(baseAPI, env, browser, hubname, hubport, client_machine_id, regressionsuite);

                        if (responseJson.Count == 0)
                        {
                            responseJson["status"] = "Fail";
                            responseJson["ResponseMessage"] = "Execution API does not return any response.";
                            return Request.CreateResponse(HttpStatusCode.OK, responseJson, "application/json");
                        }

                        Newtonsoft.Json.Linq.JObject jsonData = new Newtonsoft.Json.Linq.JObject();
                        // jsonData is the same object as responseJson, so the fields added below
                        // also land in responseJson; that is why the email fields are removed
                        // again before returning.
                        jsonData = responseJson;

                        string save_result_url = baseAPI + "execution?env=" + env + "&executionnature=Functional&clientmachineid=" + client_machine_id;
                        jsonData["EmailOption"] = (string)testsuite["EmailOption"];
                        jsonData["FormEmailAddress"] = (string)testsuite["FormEmailAddress"];
                        jsonData["FEmailPassword"] = (string)testsuite["FEmailPassword"];
                        jsonData["ReceiverEmailAddress"] = (string)testsuite["ReceiverEmailAddress"];
                        jsonData["Browser"] = browser;
                        jsonData["StartTime"] = start_time;
                        jsonData["EndTime"] = System.DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss tt", System.Globalization.CultureInfo.InvariantCulture);

                        Newtonsoft.Json.Linq.JObject statusresponse = common.API_PostMethod(save_result_url, jsonData);
                        // An empty reply from the result post is returned as-is in place of the
                        // execution results.
                        if (statusresponse.Count == 0)
                        {
                            return Request.CreateResponse(HttpStatusCode.OK, statusresponse, "application/json");
                        }

                        try
                        {
                            responseJson.Remove("EmailOption");
                            responseJson.Remove("FormEmailAddress");
                            responseJson.Remove("FEmailPassword");
                            responseJson.Remove("ReceiverEmailAddress");

                        }
                        catch (Exception die)
                        { }

                        return Request.CreateResponse(HttpStatusCode.OK, responseJson, "application/json");
                    }
                    catch (Exception sw)
                    {
                        // A new object replaces any partly filled results, so the caller sees only
                        // the failure status and message.
                        responseJson = new Newtonsoft.Json.Linq.JObject();
                        responseJson["status"] = "Fail";
                        responseJson["ResponseMessage"] = "Test Suite file " + testsuitename + " is not in correct Json array Format or " + sw.Message;
                        return Request.CreateResponse(HttpStatusCode.OK, responseJson, "application/json");
                    }
                }
                // Reached when the name resolves outside TestSuite or the file does not exist.
                responseJson["status"] = "Fail";
                responseJson["ResponseMessage"] = "Test Suite file " + testsuitename + " does not exist on the server.";
                return Request.CreateResponse(HttpStatusCode.OK, responseJson, "application/json");
            }
            catch (Exception ex)
            {

            }

            // Reached only through the outer catch, for example a null testsuitename failing on
            // Trim, and returns the object in whatever state it reached.
            return Request.CreateResponse(HttpStatusCode.OK, responseJson, "application/json");
        }

        /// <summary>
        /// Resolves both paths to full form and checks that path falls under folder, ignoring case.
        /// The separator appended to the root keeps a sibling that shares its prefix from passing:
        /// with root "D:\app\WEB\TestSuite\", the path "D:\app\WEB\TestSuiteOld\x.json" fails, and
        /// so does "..\x.json", which resolves to "D:\app\WEB\x.json".
        /// </summary>
        private static bool IsInsideFolder(string folder, string path)
        {
            string root = Path.GetFullPath(folder);
            if (!root.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                root += Path.DirectorySeparatorChar;
            }
            return Path.GetFullPath(path).StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }

        private void wc_DownloadStringCompleted(object sender, System.Net.DownloadStringCompletedEventArgs e)
        {
            string json = e.Result;
        }

        /// <summary>
        /// Returns the body of a GET to url as a string; request failures surface as exceptions
        /// from the await, since nothing here catches them.
        /// </summary>
        public async Task<string> CallAPIForexecution(string url)
        {
            WebClient wc = new WebClient();
            var result = await wc.DownloadStringTaskAsync(url);
            wc.DownloadStringCompleted += (sender, args) => wc_DownloadStringCompleted(sender, args);
            return result;
        }
    }
}
