/*
 * Serves Web API endpoints that read and write JSON files under a folder built from the RectjsDir
 * app setting followed by WEB\. Common test data for all environments lives in one array file,
 * which Get(commonitem) reads and the environment-only Post extends. Test case data, test scripts
 * and custom functions each go to their own file, which is first created holding {} so it can be
 * parsed on first use. Get(actionname) lists the public methods of KeyWordClass together with the
 * custom function file names. The Posts that build paths from caller input check them with
 * IsInsideFolder before touching the disk, and outcomes come back as a success/servermessage
 * dictionary in an HTTP 200 response, so callers must read the success field.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Web.Http;
using AutomationStudioAPI.Models;
using Newtonsoft.Json.Linq;
using System.IO;
using System.Web.Configuration;
using Newtonsoft.Json;
using System.Threading;
using System.Reflection;

namespace AutomationStudioAPI.Controllers
{
    /// <summary>
    /// Web API picks among the overloaded Get and Post actions by matching the parameter names a
    /// request supplies, so these overloads are told apart by their parameter names rather than
    /// their types.
    /// </summary>
    public class testscriptController : ApiController
    {
        /// <summary>
        /// Computed once per app domain. The setting is concatenated directly, so it must end with
        /// a path separator. If the setting is absent, null concatenates as empty and the result is
        /// the relative path WEB\.
        /// </summary>
        public static string dirpath = WebConfigurationManager.AppSettings["RectjsDir"] + @"WEB\";
        // GET: api/testscript
        public Dictionary<string, string> Get(string commonitem)
        {
            string environment = "";
            // The result is the first matching environment's entries without its Environment key.
            // It is empty when the file is missing, nothing matches, or any step throws.
            Dictionary<string, string> CommonData = new Dictionary<string, string>();
            try
            {
                string path = dirpath + @"TestData\CommonTestData.json";

                if (File.Exists(path))
                {
                    string json = File.ReadAllText(path);
                    JArray array = JArray.Parse(json);

                    for (int i = 0; i < array.Count; i++)
                    {
                        // An element with no Environment property makes o["Environment"] null, so
                        // ToString throws. That ends the search with the empty result, even if a
                        // later element would have matched.
                        JObject o = JObject.Parse(array[i].ToString());

                        environment = o["Environment"].ToString();
                        // The match ignores case, so "qa" finds an entry whose Environment is
                        // "QA".
                        if (environment.ToLower().Equals(commonitem.ToLower()))
                        {
                            // For example, {"Environment":"QA","Url":"u"} becomes a dictionary
                            // holding only Url = u.
                            CommonData = o.ToObject<Dictionary<string, string>>();
                            CommonData.Remove("Environment");
                            return CommonData;
                        }
                    }
                }
            }
            catch (Exception)
            {

            }
            return CommonData;
        }

        public Dictionary<string, string> Get(string actionname, string optional = "")
        {
            AutomationStudio ast = new AutomationStudio();
            // Keys and values are the same name. The dictionary is used as an ordered set of
            // script names.
            Dictionary<string, string> lstscriptname = new Dictionary<string, string>();
            try
            {
                Type typeKW = typeof(KeyWordClass);
                // DeclaredOnly keeps inherited methods such as ToString out, so only the public
                // instance methods written on KeyWordClass itself are listed.
                MethodInfo[] methodInfos = typeKW.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Public | BindingFlags.Instance);
                foreach (MethodInfo methodInfo in methodInfos)
                {
                    string methodName = methodInfo.Name;
                    // Overloaded methods share one name, and Dictionary.Add throws on a duplicate
                    // key, so each name is added once.
                    if (!lstscriptname.ContainsKey(methodName))
                    {
                        lstscriptname.Add(methodName, methodName);
                    }
                }

                #region Read Custom script File

                string customfunctionpath = (dirpath + @"CustomFunction\");

                // This is the folder that the custom-function Post writes to, so saved custom
                // functions show up in this list.
                List<string> CustomScripts = ast.GetAllFileNameFromFolderByOrder(customfunctionpath);
                for (int j = 0; j < CustomScripts.Count; j++)
                {
                    // For example, "Login.json" becomes "Login". A custom function named like a
                    // keyword method is skipped because the keyword entry was added first.
                    string filename = CustomScripts[j].Replace(".json", "");
                    if (!lstscriptname.ContainsKey(filename))
                    {
                        lstscriptname.Add(filename, filename);
                    }
                }

                #endregion

            }
            catch (Exception)
            {

            }
            // Any exception is swallowed, so the list may hold only the names gathered before the
            // failure, for example just the keyword methods if the folder cannot be read.
            return lstscriptname;

        }
        // GET: api/testscript/5
        public string Get(int id)
        {
            // The same text is returned for every id.
            return "value";
        }

        // POST: api/testscript
        public HttpResponseMessage Post(string environment, [FromBody] JObject json)
        {
            Dictionary<string, string> statusstr = new Dictionary<string, string>();
            // This is the same file that Get(commonitem) reads.
            string path = dirpath + @"TestData\CommonTestData.json";

            if (!File.Exists(path))
            {
                statusstr.Add("success", false.ToString());
                statusstr.Add("servermessage", "Common test data file does not exist.");
                return Request.CreateResponse(HttpStatusCode.OK, statusstr, "application/json");
            }

            // -1 marks that no environment has been found yet. The first case-insensitive match
            // sets the index and stops the loop.
            int envirindex = -1;
            string environmentname = "";
            // Unlike the later steps, a read or parse failure here is not caught and escapes the
            // action.
            JArray array = JArray.Parse(File.ReadAllText(path));

            for (int i = 0; i < array.Count; i++)
            {
                JObject o = JObject.Parse(array[i].ToString());

                environmentname = o["Environment"].ToString();
                if (environmentname.ToLower().Equals(environment.ToLower()))
                {
                    envirindex = i;
                    break;
                }
            }

            if (envirindex == -1)
            {
                statusstr.Add("success", false.ToString());
                statusstr.Add("servermessage", "Environment QA does not exist on CommonTestData file.");
                return Request.CreateResponse(HttpStatusCode.OK, statusstr, "application/json");
            }
            string str = json.ToString();
            // A form-posted body is taken as the text that was posted.
            if (str.Contains("\\"))
            {
                str = GenericClass.PostedText(str);
            }

            JObject jsonbody = JObject.Parse(str);

            try
            {
                // Each top-level key of the posted object is merged into the chosen environment's
                // entry.
                foreach (KeyValuePair<string, JToken> entry in jsonbody)
                {
                    string key = entry.Key;
                    string valuedb = entry.Value.ToString();

                    try
                    {
                        // The JObject indexer returns null for an absent key, so ToString throws
                        // only when the key is new. An existing key therefore keeps its current
                        // value and is never overwritten.
                        string value = array[envirindex][key].ToString();
                    }
                    catch (Exception)
                    {
                        // Values are stored as strings: a posted 5 becomes "5", and a posted
                        // object becomes its JSON text.
                        array[envirindex][key] = valuedb;
                    }
                }
            }
            catch (Exception)
            {
                statusstr.Add("success", false.ToString());
                statusstr.Add("servermessage", "Common Key name and value does not have valid format.");
                return Request.CreateResponse(HttpStatusCode.OK, statusstr, "application/json");
            }

            try
            {
                // The whole array is written back, so the other environments are preserved
                // unchanged.
                string newJsonResult = JsonConvert.SerializeObject(array, Newtonsoft.Json.Formatting.Indented);
                File.WriteAllText(path, newJsonResult);
                statusstr.Add("success", true.ToString());
                statusstr.Add("servermessage", "Common test data file is successfully updated.");
            }
            catch (Exception)
            {
                statusstr.Add("success", false.ToString());
                statusstr.Add("servermessage", "Unable to update Common test data in Json file.");
            }

            return Request.CreateResponse(HttpStatusCode.OK, statusstr, "application/json");

        }

        // POST: api/testscripts
        public HttpResponseMessage Post(string environment, string module, string testId, [FromBody] JObject json)
        {
            Dictionary<string, string> statusstr = new Dictionary<string, string>();
            string moduledirpath = "";
            // Layout is TestData\TestCaseData\<environment>\<module>.json.
            string testdataenv = dirpath + @"TestData\TestCaseData\" + environment;

            // Both the environment folder and the module file must resolve inside their parent.
            // The check runs before any directory is created, so a name such as "..\x" creates
            // nothing.
            if (!IsInsideFolder(dirpath + @"TestData\TestCaseData\", testdataenv)
                || !IsInsideFolder(testdataenv, testdataenv + @"\" + module + ".json"))
            {
                statusstr.Add("success", false.ToString());
                statusstr.Add("servermessage", "Unable to created testdata file on server.");
                return Request.CreateResponse(HttpStatusCode.OK, statusstr, "application/json");
            }

            if (!Directory.Exists(testdataenv))
            {
                try
                {
                    Directory.CreateDirectory(testdataenv);
                }
                catch (Exception)
                {
                    statusstr.Add("success", false.ToString());
                    statusstr.Add("servermessage", "Unable to created testdata file on server.");
                    return Request.CreateResponse(HttpStatusCode.OK, statusstr, "application/json");
                }
            }

            moduledirpath = testdataenv + @"\" + module + ".json";

            // A new file is seeded with {} so that the JObject.Parse below succeeds on first use.
            if (!File.Exists(moduledirpath))
            {

                try
                {
                    StreamWriter file = new StreamWriter(moduledirpath);
                    file.Write("{}");
                    file.Close();

                    // Pauses two seconds after creating the file, only on the request that creates
                    // it.
                    Thread.Sleep(2000);
                }
                catch (Exception)
                {
                    statusstr.Add("success", false.ToString());
                    statusstr.Add("servermessage", "Unable to created testdata file on server");
                    return Request.CreateResponse(HttpStatusCode.OK, statusstr, "application/json");

                }
            }

            try
            {
                string existingcscontent = File.ReadAllText(moduledirpath);
                // If the existing file is not a JSON object, the parse fails and the generic
                // failure response is returned.
                JObject allreadyexist = JObject.Parse(existingcscontent);
                string jsonString = json.ToString();
                if (jsonString.Contains("\\"))
                {
                    jsonString = GenericClass.PostedText(jsonString);
                }

                // The brackets make the stored value a one-element array holding the posted
                // object.
                jsonString = "[" + jsonString + "]";
                JArray jsonArray = JArray.Parse(jsonString);
                // Only this test ID's entry is replaced. For example, a file {"T1":[...]} posted
                // with testId T2 becomes {"T1":[...],"T2":[{...}]}.
                allreadyexist[testId] = jsonArray;
                string newJsonResult = JsonConvert.SerializeObject(allreadyexist, Newtonsoft.Json.Formatting.Indented);
                File.WriteAllText(moduledirpath, newJsonResult);

                statusstr.Add("success", true.ToString());
                statusstr.Add("servermessage", "Test data is successfully created.");
                return Request.CreateResponse(HttpStatusCode.OK, statusstr, "application/json");
            }
            catch (Exception)
            {
                statusstr.Add("success", false.ToString());
                statusstr.Add("servermessage", "Unable to created testdata file on server");
            }
            return Request.CreateResponse(HttpStatusCode.OK, statusstr, "application/json");



        }


        /// <summary>
        /// Automation Studio 
        /// </summary>
        public HttpResponseMessage Post(string module, string testId, string testcasename, string test, [FromBody] JObject json)
        {
            // genericClasss is needed only for the instance conversion call below. PostedText is
            // called statically.
            Dictionary<string, string> statusstr = new Dictionary<string, string>();
            GenericClass genericClasss = new GenericClass();
            string scriptdirpath = null;

            // Layout is Modules\<module>\<testId>\<testcasename>.json. The two checks below keep
            // both the folder and the file inside Modules.
            string methoddrivenpath = dirpath + @"Modules\" + module + @"\" + testId;

            if (!IsInsideFolder(dirpath + @"Modules\", methoddrivenpath)
                || !IsInsideFolder(methoddrivenpath, methoddrivenpath + @"\" + testcasename + ".json"))
            {
                statusstr.Add("success", false.ToString());
                statusstr.Add("servermessage", "Unable to create test script file on server.");
                return Request.CreateResponse(HttpStatusCode.OK, statusstr, "application/json");
            }

            if (!Directory.Exists(methoddrivenpath))
            {
                try
                {
                    Directory.CreateDirectory(methoddrivenpath);
                }
                catch (Exception)
                {
                    statusstr.Add("success", false.ToString());
                    statusstr.Add("servermessage", "Unable to create test script file on server.");
                    return Request.CreateResponse(HttpStatusCode.OK, statusstr, "application/json");
                }
            }

            // The file name comes from testcasename, so each test case of a test ID gets its own
            // script file.
            scriptdirpath = methoddrivenpath + @"\" + testcasename + ".json";

            if (!File.Exists(scriptdirpath))
            {

                try
                {
                    StreamWriter file = new StreamWriter(scriptdirpath);
                    file.Write("{}");
                    file.Close();

                    Thread.Sleep(2000);
                }
                catch (Exception)
                {

                    statusstr.Add("success", false.ToString());
                    statusstr.Add("servermessage", "Unable to create testscript file on server");
                    return Request.CreateResponse(HttpStatusCode.OK, statusstr, "application/json");

                }
            }

            try
            {
                string existingcscontent = File.ReadAllText(scriptdirpath);
                // The existing content is only parsed, not merged, so an unparsable file still
                // leads to the failure response.
                JObject allreadyexist = JObject.Parse(existingcscontent);

                string jsonString = json.ToString();


                if (jsonString.Contains("\\"))
                {
                    jsonString = GenericClass.PostedText(jsonString);
                }


                // The conversion runs after any form-post unwrapping, so it receives the JSON text
                // itself.
                jsonString = genericClasss.ConvertJsoninactualFormat(jsonString);

                // If the converted text holds several comma-separated values, each becomes one
                // element of the array.
                jsonString = "[" + jsonString + "]";

                JArray jsonArray = new JArray();
                try
                {
                    // A body that is not valid JSON after conversion gets its own failure response
                    // here, before the file is touched.
                    jsonArray = JArray.Parse(jsonString);
                }
                catch (Exception)
                {
                    statusstr.Add("success", false.ToString());
                    statusstr.Add("servermessage", "Unable to created test script file on server");
                    return Request.CreateResponse(HttpStatusCode.OK, statusstr, "application/json");

                }


                // The file is replaced with the array. For example, a posted {"a":1} is saved as [
                // { "a": 1 } ].
                string newJsonResult = JsonConvert.SerializeObject(jsonArray, Newtonsoft.Json.Formatting.Indented);
                File.WriteAllText(scriptdirpath, newJsonResult);

                statusstr.Add("success", true.ToString());
                statusstr.Add("servermessage", "Test script is successfully created.");
                return Request.CreateResponse(HttpStatusCode.OK, statusstr, "application/json");
            }
            catch (Exception)
            {
                statusstr.Add("success", false.ToString());
                statusstr.Add("servermessage", "Unable to created test script file on server");
            }
            return Request.CreateResponse(HttpStatusCode.OK, statusstr, "application/json");
        }

        /// <summary>
        /// Save custom function Json file 
        /// </summary>
        public HttpResponseMessage Post(string customfunctionName, string test, [FromBody] JObject json)
        {
            Dictionary<string, string> statusstr = new Dictionary<string, string>();
            // This folder is the one Get(actionname) lists, with no environment or module level.
            string customfunctiondirpath = dirpath + @"CustomFunction";

            // Only the file name comes from the caller, so a single containment check covers it.
            if (!IsInsideFolder(customfunctiondirpath, customfunctiondirpath + @"\" + customfunctionName + ".json"))
            {
                statusstr.Add("success", false.ToString());
                statusstr.Add("servermessage", "Unable to create custom function file on server.");
                return Request.CreateResponse(HttpStatusCode.OK, statusstr, "application/json");
            }

            if (!Directory.Exists(customfunctiondirpath))
            {
                try
                {
                    Directory.CreateDirectory(customfunctiondirpath);
                }
                catch (Exception)
                {
                    statusstr.Add("success", false.ToString());
                    statusstr.Add("servermessage", "Unable to create custom function file on server.");
                    return Request.CreateResponse(HttpStatusCode.OK, statusstr, "application/json");
                }
            }

            // One file per custom function, and its name is what Get(actionname) reports.
            string customfunctionpath = customfunctiondirpath + @"\" + customfunctionName + ".json";

            if (!File.Exists(customfunctionpath))
            {
                try
                {
                    StreamWriter file = new StreamWriter(customfunctionpath);
                    file.Write("{}");
                    file.Close();

                    Thread.Sleep(2000);
                }
                catch (Exception)
                {
                    statusstr.Add("success", false.ToString());
                    statusstr.Add("servermessage", "Unable to create custom function file on server.");
                    return Request.CreateResponse(HttpStatusCode.OK, statusstr, "application/json");

                }
            }

            try
            {
                string existingcscontent = File.ReadAllText(customfunctionpath);
                JObject allreadyexist = JObject.Parse(existingcscontent);

                string jsonString = json.ToString();
                if (jsonString.Contains("\\"))
                {
                    jsonString = GenericClass.PostedText(jsonString);
                }
                // The brackets let the same array parsing be used as elsewhere; element 0 is the
                // posted object itself.
                jsonString = "[" + jsonString + "]";
                JArray jsonArray = JArray.Parse(jsonString);
                // As with test scripts, the file is overwritten rather than merged with its
                // earlier content; it holds the posted object, as the readers expect.
                string newJsonResult = JsonConvert.SerializeObject(jsonArray[0], Newtonsoft.Json.Formatting.Indented);
                File.WriteAllText(customfunctionpath, newJsonResult);

                statusstr.Add("success", true.ToString());
                statusstr.Add("servermessage", "Custom function is successfully created.");
                return Request.CreateResponse(HttpStatusCode.OK, statusstr, "application/json");
            }
            catch (Exception)
            {
                statusstr.Add("success", false.ToString());
                statusstr.Add("servermessage", "Unable to create custom function file on server.");
            }
            return Request.CreateResponse(HttpStatusCode.OK, statusstr, "application/json");
        }

        /// <summary>
        /// Returns true only when candidate resolves to a path strictly under basePath, comparing
        /// without regard to case.
        /// </summary>
        private static bool IsInsideFolder(string basePath, string candidate)
        {
            try
            {
                // A single trailing separator is forced. So base …\Modules becomes …\Modules\,
                // which keeps …\ModulesX from counting as inside.
                string fullBase = Path.GetFullPath(basePath).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
                // GetFullPath resolves ".." segments. For example, …\Modules\..\Other becomes
                // …\Other, which then fails the prefix test.
                string fullCandidate = Path.GetFullPath(candidate);
                return fullCandidate.StartsWith(fullBase, StringComparison.OrdinalIgnoreCase);
            }
            catch (Exception)
            {
                // A path GetFullPath cannot handle, such as one with invalid characters, is
                // treated as outside.
                return false;
            }
        }

        // PUT: api/testscript/5
        public void Put(int id, [FromBody]string value)
        {
        }

        // DELETE: api/testscript/5
        public void Delete(int id)
        {
        }
    }
}
