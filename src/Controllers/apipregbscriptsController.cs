/*
 * Runs saved API scripts against a chosen environment and keeps values pulled from their responses
 * as per-environment post variables. Get(name, env, execution) loads the script matching
 * *@<name>.json from APIScripts and resolves the base URL from TestData\\Configuration.json. It
 * then calls the endpoint once per numbered test data row. For each row it extracts the configured
 * post variables with SavePostVariable and GetValuefromJson and merges them into
 * TestData\\PostVariable\\<env>\\<name>.json through SavevarinEnv. Get(name, env) reads that
 * merged file back as a flat map of strings.
 */
using RestSharp;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Net.Http;
using System.Web.Configuration;
using System.Web.Http;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using static AutomationStudioAPI.Models.ASModel;
using static AutomationStudioAPI.Models.ReportConfiguration;

namespace AutomationStudioAPI.Controllers
{
    public class apipregbscriptsController : ApiController
    {
        /// <summary>
        /// Same API root as apigbscriptsController, so scripts saved there as
        /// Global@&lt;name&gt;.json are matched by the *@&lt;name&gt;.json pattern used here.
        /// </summary>
        public static string apidirpath = WebConfigurationManager.AppSettings["RectjsDir"] + "API\\";
        public System.Net.Http.HttpResponseMessage Get(string name, string env, bool execution)
        {
            var generic = new GenericClass();
            JObject result = new JObject();
            // With execution false nothing runs, and the reply carries only a servermessage with
            // no success key.
            if (execution == true)
            {
                int testdatacount = 1;
                string scriptpath = apidirpath + "APIScripts\\";
                // The pattern accepts any prefix before @, so any file ending in @<name>.json is a
                // candidate; which one is returned is up to the helper.
                string modscriptpath = generic.getFileFullPathBasedonPartialName(scriptpath, "*@" + name + ".json");
                if (File.Exists(modscriptpath))
                {
                    string filecontent = File.ReadAllText(modscriptpath);
                    JObject scriptjson = JObject.Parse(filecontent);
                    string relativeurl = scriptjson["relativeURL"].ToString();
                    relativeurl = generic.GetDecryptvalue(relativeurl, env, "");
                    string httpmethod = scriptjson["HttpMethod"].ToString();
                    string httpheadertemp = generic.GetDecryptvalue(scriptjson["HttpHeader"].ToString(), env, "");
                    JObject httpHeader = JObject.Parse(httpheadertemp);
                    JObject testDataParam = new JObject();
                    try
                    {
                        string testdatatemp = generic.GetDecryptvalue(scriptjson["Body"].ToString(), env, "");
                        testDataParam = JObject.Parse(testdatatemp);
                        // Each top-level entry in Body is one data row, so a Body with keys 1, 2
                        // and 3 runs three calls. If Body does not parse, the count stays 1 and
                        // one call is made with an empty body; an empty Body object gives zero
                        // calls.
                        testdatacount = testDataParam.Count;
                    }
                    catch (Exception)
                    {
                    }
                    string BaseAPI = scriptjson["API"].ToString();
                    string configfilepath = apidirpath + "TestData\\Configuration.json";
                    JObject APIs = JObject.Parse(File.ReadAllText(configfilepath));
                    // The script's API field is a key under ENVIRONMENTSETUP.<env> in
                    // Configuration.json whose value is the base URL, so a base of srv/api and a
                    // relative URL of /users give srv/api/users.
                    string baseurl = APIs["ENVIRONMENTSETUP"][env][BaseAPI].ToString();
                    string ENVAPI = baseurl + relativeurl;
                    JObject resultcontent = new JObject();
                    // Rows are looked up by the strings 1 through testdatacount, so Body keys must
                    // be consecutive numbers starting at 1 to be used; a missing row key sends an
                    // empty body for that call.
                    for (int loop = 1; loop <= testdatacount; loop++)
                    {
                        try
                        {
                            JObject testDataParamdata = new JObject();
                            try
                            {
                                testDataParamdata = JObject.Parse(testDataParam[loop.ToString()].ToString());
                            }
                            catch (Exception)
                            {
                            }
                            resultcontent = generic.APICall(ENVAPI, httpmethod, httpHeader, testDataParamdata);
                            // Each row's APICall result is stored under its row number before post
                            // variables are processed.
                            result.Add(loop.ToString(), resultcontent);
                            // The script's PostVariable must hold an object for this row number;
                            // if it does not, the row lands in the catch and is reported as failed
                            // even though its call result was already stored.
                            JObject PostVarItem = JObject.Parse(scriptjson["PostVariable"][(loop.ToString())].ToString());
                            if (PostVarItem.Count > 0)
                            {
                                JObject PostVariables = SavePostVariable(name, PostVarItem, resultcontent);
                                SavevarinEnv(name, env, PostVariables);
                            }
                        }
                        catch (Exception)
                        {
                            // A failing row does not stop later rows; success becomes false and
                            // servermessage names the last failing row.
                            result["success"] = false;
                            result["servermessage"] = "API Script " + name + " failed for data row " + loop + ".";
                        }
                    }
                    // success is true only when no row set it to false.
                    result["success"] = result["success"] ?? true;
                    return Request.CreateResponse(System.Net.HttpStatusCode.OK, result, "application/json");
                }
                else
                {
                    result["success"] = false;
                    result["servermessage"] = "API Script " + name + " is not found on server.";
                }
            }
            else
            {
                result["servermessage"] = "Execution parameter is false for API Script " + name + " .";
                return Request.CreateResponse(System.Net.HttpStatusCode.OK, result, "application/json");
            }
            return Request.CreateResponse(System.Net.HttpStatusCode.OK, result, "application/json");
        }

        /// <summary>
        /// Maps each post variable name to a value taken from the row's APICall result. The value
        /// text starts with ResponseBody, ResponseHeader, RequestBody or RequestHeader in any case,
        /// which picks the object to search, followed by a bracket path. An unknown source stores
        /// an empty string, and a lookup that throws leaves the key out.
        /// </summary>
        public JObject SavePostVariable(string name, JObject PostVarItem, JObject ResponseContent)
        {
            JObject result = new JObject();
            JObject ResponseContentData = new JObject();
            foreach (KeyValuePair<string, JToken> varItem in PostVarItem)
            {
                string key = varItem.Key;
                string value = varItem.Value.ToString();
                if (value.ToLower().StartsWith("responsebody"))
                {
                    // This parse sits outside the try below, so a source that is not a JSON object
                    // throws to the caller and fails the whole row.
                    ResponseContentData = JObject.Parse(ResponseContent["ResponseBody"].ToString());
                    // The prefix is dropped by its length, so responsebody[data][id] minus 12
                    // characters leaves [data][id].
                    value = value.Substring(12);
                }
                else if (value.ToLower().StartsWith("responseheader"))
                {
                    ResponseContentData = JObject.Parse(ResponseContent["ResponseHeader"].ToString());
                    value = value.Substring(14);
                }
                else if (value.ToLower().StartsWith("requestbody"))
                {
                    ResponseContentData = JObject.Parse(ResponseContent["RequestBody"].ToString());
                    value = value.Substring(11);
                }
                else if (value.ToLower().StartsWith("requestheader"))
                {
                    ResponseContentData = JObject.Parse(ResponseContent["RequestHeader"].ToString());
                    value = value.Substring(13);
                }
                else
                {
                    value = "";
                }
                try
                {
                    value = GetValuefromJson(value, ResponseContentData);
                    result[key] = value;
                }
                catch (Exception)
                {
                }
            }
            return result;
        }

        /// <summary>
        /// Follows a bracket path through nested objects: [data][id] splits on '[' into an empty
        /// string, data] and id]. The method takes data from the root, re-parses that text as an
        /// object and takes id from it. Text without '[' gives an empty string, and a missing key
        /// or a non-object step throws to the caller.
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
            string[] keyarray = keyvalue.Split('[');
            string value = "";
            for (int keycount = 1; keycount < keyarray.Length; keycount++)
            {
                // Text after the closing bracket in a segment is ignored, so [a]x reads key a.
                string jsonkey = keyarray[keycount].Split(']')[0];
                if (keycount == 1)
                {
                    value = ResponseContent[jsonkey].ToString();
                }
                if (keycount > 1)
                {
                    JObject ResponseContentData = JObject.Parse(value);
                    value = ResponseContentData[jsonkey].ToString();
                }
            }
            return value;
        }
        /// <summary>
        /// Merges extracted variables into TestData\\PostVariable\\&lt;env&gt;\\&lt;name&gt;.json,
        /// creating the folder and file as needed. Existing keys get new values, new keys are
        /// added, and every value is stored as a string.
        /// </summary>
        public void SavevarinEnv(string Name, string Env, JObject Item)
        {
            // An empty map returns before any folder or file is created.
            if (Item.Count == 0)
            {
                return;
            }
            string newpath = apidirpath + "TestData\\PostVariable\\" + Env + "\\";
            string PostJSON = newpath + Name + ".json";
            // Env and Name both come from the request, so the combined path is checked against the
            // PostVariable root rather than the env folder.
            if (!IsInsideFolder(PostJSON, apidirpath + "TestData\\PostVariable\\"))
            {
                return;
            }
            if (!Directory.Exists(newpath))
                Directory.CreateDirectory(newpath);
            if (!File.Exists(PostJSON))
            {
                File.Create(PostJSON).Close();
                System.Threading.Thread.Sleep(1000);
            }
            if (Item.Count > 0)
            {
                JObject PostVariableJSON = new JObject();
                try
                {
                    // A new or invalid file fails to parse, so the merge starts from an empty
                    // object and the write replaces the old content.
                    PostVariableJSON = JObject.Parse(File.ReadAllText(PostJSON));
                }
                catch (Exception)
                {
                }
                foreach (KeyValuePair<string, JToken> varItem in Item)
                {
                    var key = varItem.Key;
                    var value = varItem.Value.ToString();
                    if (PostVariableJSON.ContainsKey(key))
                    {
                        PostVariableJSON[key] = value;
                    }
                    else
                    {
                        PostVariableJSON.Add(key, value);
                    }
                }
                try
                {
                    string newJsonResult = JsonConvert.SerializeObject(PostVariableJSON, Formatting.Indented);
                    // Write failures are swallowed, so the caller is not told when variables were
                    // not saved.
                    File.WriteAllText(PostJSON, newJsonResult);
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Returns the saved variables for one script and environment as string values; a path
        /// outside PostVariable, a missing file or unreadable JSON gives an empty object.
        /// </summary>
        public System.Net.Http.HttpResponseMessage Get(string name, string env)
        {
            var generic = new GenericClass();
            JObject result = new JObject();
            string PostJSON = apidirpath + "TestData\\PostVariable\\" + env + "\\" + name + ".json";
            if (IsInsideFolder(PostJSON, apidirpath + "TestData\\PostVariable\\") && File.Exists(PostJSON))
            {
                try
                {
                    JObject content = JObject.Parse(File.ReadAllText(PostJSON));
                    foreach (KeyValuePair<string, JToken> varItem in content)
                    {
                        var key = varItem.Key;
                        var value = varItem.Value.ToString();
                        result[key] = value;
                    }
                }
                catch (Exception)
                {
                }
            }
            return Request.CreateResponse(System.Net.HttpStatusCode.OK, result, "application/json");
        }

        /// <summary>
        /// Same containment check as in apigbscriptsController: both paths are made absolute and
        /// the folder gets one trailing separator before a case-insensitive prefix match.
        /// </summary>
        private static bool IsInsideFolder(string path, string folder)
        {
            string fullFolder = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            return Path.GetFullPath(path).StartsWith(fullFolder, StringComparison.OrdinalIgnoreCase);
        }
    }
}
