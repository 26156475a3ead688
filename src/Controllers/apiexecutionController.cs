/*
 * Runs stored API scripts against a chosen environment and reports PASS or FAIL for each script.
 * Get lists every file in APIScripts as a test row. Post reads each named script and resolves its
 * URL, headers and bodies through GenericClass for the environment. It takes the base URL from
 * TestData\Configuration.json and calls the API once per numbered body. After each call it
 * captures post variables with SavePostVariable and GetValuefromJson, stores them per environment
 * with SavevarinEnv, and then checks that step's numbered assertions.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Web;
using System.Web.Configuration;
using System.Web.Http;
using AutomationStudioAPI.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RestSharp;

namespace AutomationStudioAPI.Controllers
{
    public class apiexecutionController: ApiController
    {
        /// <summary>
        /// Same root as the other controllers; the TestData and PostVariable folders also sit under
        /// it.
        /// </summary>
        public static string apidirpath = WebConfigurationManager.AppSettings["RectjsDir"] + "API\\";
        // GET: Api
        public HttpResponseMessage Get()
        {
            string dataPath = apidirpath + "APIScripts\\";
            JArray allTests = new JArray();
            try
            {
                DirectoryInfo dinfo = new DirectoryInfo(dataPath);
                FileInfo[] Files = dinfo.GetFiles();
                for (int i = 0; i < Files.Length; i++)
                {
                    JObject thisTest = new JObject();
                    string filename = Files[i].Name;
                    thisTest.Add("id", i + 1);
                    thisTest.Add("moduleName", filename.Split('@')[0].ToString().Replace(".json", ""));
                    thisTest.Add("testcasename", filename.Split('@')[1].ToString().Replace(".json", ""));
                    thisTest.Add("status", "");
                    allTests.Add(thisTest);
                }
            }
            catch (Exception)
            {

            }
            return Request.CreateResponse(HttpStatusCode.OK, allTests, "application/json");
        }
        /// <summary>
        /// The body must be an object keyed "0", "1", ... in order, each value being
        /// "component@script" without an extension; a missing index throws. Post has no outer try,
        /// so a failed path check or an unreadable script ends the whole request with an error
        /// instead of a report.
        /// </summary>
        public HttpResponseMessage Post(string env, [FromBody] JObject testDataContent)
        {
            GenericClass Gc = new GenericClass();
            JObject Report = new JObject();
            string apipath = apidirpath + "APIScripts\\";
            string bodytext = testDataContent.ToString();
            // This is the same unwrapping as in the other POST actions. It sits outside any try,
            // so a malformed body fails the request.
            bodytext = bodytext.Substring(GenericClass.BodyCutStart, bodytext.Length - GenericClass.BodyCutLength);
            bodytext = Gc.ConvertJsoninactualFormat(bodytext);
            JObject testDataContentj = JObject.Parse(bodytext);
            for (int i = 0; i < testDataContentj.Count; i++)
            {
                int TestDatacount = 1;

                string testid = testDataContentj[i.ToString()].ToString();
                // The report and the post-variable file use only the script part. Two components
                // with the same script name therefore share one variable file, and Report.Add
                // throws on the duplicate key.
                string filename = testid.Split('@')[1].ToString();
                if (!IsFileInFolder(apipath, apipath + testid + ".json"))
                {
                    throw new ArgumentException("Invalid API script name: " + testid);
                }
                JObject Script = JObject.Parse(File.ReadAllText(apipath + testid + ".json"));
                string URl = Script["relativeURL"].ToString();
                // The third argument is empty here, while the responsetext assertion below passes
                // the script name.
                URl = Gc.GetDecryptvalue(URl, env, "");
                var method = Script["HttpMethod"].ToString();
                string requestheader = Gc.GetDecryptvalue(Script["HttpHeader"].ToString(), env, "");
                JObject HttpHeader = JObject.Parse(requestheader);
                JObject Assertion = JObject.Parse(Script["Assertion"].ToString());
                JObject RBody = new JObject();
                try
                {
                    string regBody = Gc.GetDecryptvalue(Script["Body"].ToString(), env, "");
                    RBody = JObject.Parse(regBody);
                    TestDatacount = RBody.Count;
                }
                catch (Exception ex)
                {

                }
                string API = Script["API"].ToString();
                string envpath = apidirpath + "TestData\\Configuration.json";
                JObject envjobj = JObject.Parse(File.ReadAllText(envpath));
                // Configuration.json is reread for every script. The base URL comes from
                // ENVIRONMENTSETUP[env][API], and the relative URL is appended directly, so one of
                // the two must supply the joining slash.
                string baseurl = envjobj["ENVIRONMENTSETUP"][env][API].ToString();
                string requestURl = baseurl + URl;
                JObject requestmessage = new JObject();
                // Used only as a flag: the single "FAIL" key marks the script as failed. The
                // ContainsKey guards keep Add from throwing on a second failure.
                Dictionary<string, string> avastatus = new Dictionary<string, string>();
                for (int j = 1; j <= TestDatacount; j++)
                {
                    try
                    {
                        JObject CurrentBody = new JObject();
                        try
                        {
                            // If there is no body entry for j, the empty object stays and the call
                            // still runs.
                            CurrentBody = JObject.Parse(RBody[j.ToString()].ToString());
                        }
                        catch (Exception ex)
                        {

                        }
                        // The result is read below for ResponseCode and ResponseBody.
                        // SavePostVariable also reads its ResponseHeader, RequestBody and
                        // RequestHeader.
                        requestmessage = Gc.APICall(requestURl, method, HttpHeader, CurrentBody);
                        JObject SaveValue = new JObject();
                        // PostVariable and Assertion must both have an entry for every j. A
                        // missing entry throws, and the outer catch marks the script FAIL.
                        JObject saveValueItem = JObject.Parse(Script["PostVariable"][j.ToString()].ToString());
                        if (saveValueItem.Count > 0)
                        {
                            try
                            {

                                // Values are captured before the assertions run, so the default
                                // branch below can compare against this response. Capture errors
                                // are ignored, which leaves those assertions to fail.
                                SaveValue = SavePostVariable(filename, saveValueItem, requestmessage);
                                if (SaveValue.Count > 0)
                                {
                                    SavevarinEnv(filename, env, SaveValue);
                                }
                            }
                            catch (Exception ex)
                            {

                            }
                        }
                        JObject Assertionitem = JObject.Parse(Assertion[j.ToString()].ToString());
                        foreach (KeyValuePair<string, JToken> item in Assertionitem)
                        {
                            string remarks = item.Key;
                            string Status = item.Value.ToString();
                            // Keys are compared in lower case with spaces removed, so "Response
                            // Code" matches "responsecode". Example:
                            // {"ResponseCode":"200","id":"5"} checks that the status text equals
                            // "200" and that the captured variable id equals "5".
                            switch (remarks.ToLower().Trim().Replace(" ", ""))
                            {
                                case "responsecode":
                                    if (!((requestmessage["ResponseCode"]).ToString()).Equals(Status) && (!avastatus.ContainsKey("FAIL")))
                                    {
                                        avastatus.Add("FAIL", "FAIL");
                                    }
                                    break;
                                case "responsetext":
                                    if (Status.Contains("${{"))
                                    {
                                        Status = Gc.GetDecryptvalue(Status, env, filename);
                                    }

                                    // This is a case-insensitive substring test: an expected "ok"
                                    // passes for a body containing "Status: OK".
                                    if (!((requestmessage["ResponseBody"]).ToString().ToLower()).Contains(Status.ToLower()) && (!avastatus.ContainsKey("FAIL")))
                                    {
                                        avastatus.Add("FAIL", "FAIL");
                                    }
                                    break;
                                default:
                                    try
                                    {
                                        Status = Gc.GetDecryptvalue(Status, env, "");
                                        // A key that was never captured leaves SaveValue[remarks]
                                        // null, so ToString throws and the catch records FAIL.
                                        if (!((SaveValue[remarks]).ToString()).Equals(Status) && (!avastatus.ContainsKey("FAIL")))
                                        {
                                            avastatus.Add("FAIL", "FAIL");
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        if ((!avastatus.ContainsKey("FAIL")))
                                        {
                                            avastatus.Add("FAIL", "FAIL");
                                        }
                                    }

                                    break;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        if ((!avastatus.ContainsKey("FAIL")))
                        {
                            avastatus.Add("FAIL", "FAIL");
                        }
                    }
                }
                if (avastatus.ContainsKey("FAIL"))
                {
                    Report.Add(filename, "FAIL");
                }
                else
                {
                    Report.Add(filename, "PASS");
                }
            }

            // Return the response.
            return Request.CreateResponse(HttpStatusCode.OK, Report, "application/json");
        }
        /// <summary>
        /// Each PostVarItem value names a source and a bracket path, such as
        /// "ResponseBody[data][id]". The prefix is matched case-insensitively and cut off by its
        /// length (12, 14, 11 or 13 characters), leaving "[data][id]" for GetValuefromJson. An
        /// unknown prefix gives an empty string, which is stored as an empty value. The source must
        /// parse as a JSON object; a parse or lookup failure silently skips that variable.
        /// </summary>
        public JObject SavePostVariable(string name, JObject PostVarItem, JObject ResponseContent)
        {
            JObject SaveVar = new JObject();
            JObject tmpitem = new JObject();
            foreach (KeyValuePair<string, JToken> item in PostVarItem)
            {
                string VarName = item.Key;
                string VarValue = item.Value.ToString();
                if (VarValue.ToLower().StartsWith("responsebody"))
                {
                    tmpitem = JObject.Parse(ResponseContent["ResponseBody"].ToString());
                    VarValue = VarValue.Substring(12);
                }
                else if (VarValue.ToLower().StartsWith("responseheader"))
                {
                    tmpitem = JObject.Parse(ResponseContent["ResponseHeader"].ToString());
                    VarValue = VarValue.Substring(14);
                }
                else if (VarValue.ToLower().StartsWith("requestbody"))
                {
                    tmpitem = JObject.Parse(ResponseContent["RequestBody"].ToString());
                    VarValue = VarValue.Substring(11);
                }
                else if (VarValue.ToLower().StartsWith("requestheader"))
                {
                    tmpitem = JObject.Parse(ResponseContent["RequestHeader"].ToString());
                    VarValue = VarValue.Substring(13);
                }
                else
                {
                    VarValue = "";
                }
                try
                {
                    VarValue = GetValuefromJson(VarValue, tmpitem);
                    SaveVar[VarName] = VarValue;
                }
                catch (Exception ex)
                {

                }
            }
            return SaveVar;
        }
        /// <summary>
        /// Walks nested objects one bracket at a time, reparsing each intermediate value. Example:
        /// "[data][id]" splits on "[" into "", "data]" and "id]"; step 1 reads
        /// ResponseContent["data"], and step 2 parses that text and reads "id". Text without "["
        /// returns an empty string. A missing key or an intermediate value that is not an object
        /// throws to the caller, so array elements cannot be reached this way.
        /// </summary>
        public string GetValuefromJson(string keyvalue, JObject ResponseContent)
        {
            if (!keyvalue.Contains("["))
            {
                return "";
            }
            else if (keyvalue.Trim() == "")
            {
                return "";
            }
            else
            {

                string[] Keystring = keyvalue.Split(new[] { "[" }, StringSplitOptions.None);
                string Value = "";
                for (int k = 1; k < Keystring.Length; k++)
                {
                    string inkey = Keystring[k].Split(new[] { "]" }, StringSplitOptions.None)[0];
                    if (k == 1)
                    {
                        Value = ResponseContent[inkey].ToString();
                    }
                    if (k > 1)
                    {
                        JObject tmpitem = JObject.Parse(Value);
                        Value = tmpitem[inkey].ToString();
                    }
                }
                return Value;
            }
        }
        /// <summary>
        /// Merges Item into TestData\PostVariable\&lt;Env&gt;\&lt;Name&gt;.json, overwriting keys
        /// that already exist and adding new ones; all values are stored as strings. Env and Name
        /// must each resolve to exactly one level below their parent folder, otherwise an
        /// ArgumentException is thrown. A newly created file is empty, fails to parse, and so the
        /// merge starts from an empty object. Write errors are swallowed.
        /// </summary>
        public void SavevarinEnv(string Name, string Env, JObject Item)
        {
            if (Item.Count == 0)
            {
                return;
            }
            else
            {
                string postvarpath = apidirpath + "TestData\\PostVariable\\";
                string apipath = postvarpath + Env + "\\";
                string filepath = apipath + Name + ".json";
                if (!IsFileInFolder(postvarpath, postvarpath + Env) || !IsFileInFolder(apipath, filepath))
                {
                    throw new ArgumentException("Invalid environment or script name.");
                }
                if (!Directory.Exists(apipath))
                {
                    Directory.CreateDirectory(apipath);
                }
                if (!File.Exists(filepath))
                {
                    File.Create(filepath).Close();
                    Thread.Sleep(1000);
                }
                if (Item.Count > 0)
                {
                    JObject Saveitem = new JObject();
                    try
                    {
                        Saveitem = JObject.Parse(File.ReadAllText(filepath));
                    }
                    catch (Exception ex)
                    {

                    }
                    foreach (KeyValuePair<string, JToken> item in Item)
                    {
                        string varname = item.Key;
                        string varvalue = item.Value.ToString();
                        if (Saveitem.ContainsKey(varname))
                        {
                            Saveitem[varname] = varvalue;
                        }
                        else
                        {
                            Saveitem.Add(varname, varvalue);
                        }
                    }

                    try
                    {
                        string fileContent = JsonConvert.SerializeObject(Saveitem, Newtonsoft.Json.Formatting.Indented);
                        File.WriteAllText(filepath, fileContent);
                    }
                    catch (Exception ex)
                    {

                    }
                }
            }
        }

        /// <summary>
        /// Same check as in the other controllers: the resolved parent folder must equal folder,
        /// ignoring case, and any error resolving the path gives false.
        /// </summary>
        private static bool IsFileInFolder(string folder, string filePath)
        {
            try
            {
                string root = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
                string parent = Path.GetDirectoryName(Path.GetFullPath(filePath));
                return string.Equals(parent, root, StringComparison.OrdinalIgnoreCase);
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
