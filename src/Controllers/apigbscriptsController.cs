/*
 * Serves the API folder under the RectjsDir setting. It runs a single HTTP request described in a
 * posted script, saves named Global scripts as APIScripts\\Global@<name>.json, reports whether
 * such a script exists and lists saved script names. Both Post actions prepare the posted body the
 * same way: the JSON text is cut by the GenericClass constants, reformatted, then parsed. Every
 * action answers with HTTP 200 and reports failure inside the JSON body. Paths built from a
 * caller's name are checked with IsInsideFolder before a file is read or written.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Web.Configuration;
using System.Web.Http;
using System.Xml;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using static AutomationStudioAPI.Models.ReportConfiguration;
using static AutomationStudioAPI.Models.ASModel;


namespace AutomationStudioAPI.Controllers
{
    public class apigbscriptsController : ApiController
    {
        public static string dirpath = WebConfigurationManager.AppSettings["RectjsDir"] + "API\\";
        /// <summary>
        /// Executes one request from the posted script without saving it. The API, HttpHeader and
        /// Body fields each pass through GetDecryptvalue for the given env before use, and the API
        /// field is used as the full URL.
        /// </summary>
        public System.Net.Http.HttpResponseMessage Post(string env, int id, [FromBody] JObject testDataContent)
        {
            JObject result = new JObject();
            JObject content = new JObject();
            var generic = new GenericClass();
            try
            {
                string testdatacontent = testDataContent.ToString();
                // If the cut constants exceed the text length, Substring throws and the outer
                // catch returns the exception message.
                testdatacontent = testdatacontent.Substring(GenericClass.BodyCutStart, testdatacontent.Length - GenericClass.BodyCutLength);
                testdatacontent = generic.ConvertJsoninactualFormat(testdatacontent);
                JObject getScriptContent = JObject.Parse(testdatacontent);
                string APIURL = getScriptContent["API"].ToString();
                APIURL = generic.GetDecryptvalue(APIURL, env, "");
                string HttpMethod = getScriptContent["HttpMethod"].ToString();
                string HttpHeadertemp = generic.GetDecryptvalue(getScriptContent["HttpHeader"].ToString(), env, "");
                JObject HttpHeader = JObject.Parse(HttpHeadertemp);
                JObject testDataParam = new JObject();
                try
                {
                    // A missing Body, or one that does not parse as an object, leaves
                    // testDataParam empty, and APICall then receives that empty object.
                    string testdatatemp = generic.GetDecryptvalue(getScriptContent["Body"].ToString(), env, "");
                    testDataParam = JObject.Parse(testdatatemp);
                }
                catch (Exception)
                {
                }
                result = generic.APICall(APIURL, HttpMethod, HttpHeader, testDataParam);
                return Request.CreateResponse(System.Net.HttpStatusCode.OK, result, "application/json");
            }
            catch (Exception e)
            {
                // Errors come back with the exception text as ResponseBody, an empty ResponseCode
                // and an empty header object, still with status 200.
                JObject Responseheader = new JObject();
                result["ResponseBody"] = e.Message;
                result["ResponseCode"] = "";
                result["ResponseHeader"] = Responseheader;
                return Request.CreateResponse(System.Net.HttpStatusCode.OK, result, "application/json");
            }
        }

        /// <summary>
        /// Answers output true only when Global@&lt;name&gt;.json lies inside APIScripts and
        /// exists; a path that resolves outside the folder, or any exception, gives false.
        /// </summary>
        public System.Net.Http.HttpResponseMessage Get(string name)
        {
            JObject result = new JObject();
            string filePathtosave = dirpath + "APIScripts\\Global@" + name + ".json";
            try
            {
                if (IsInsideFolder(filePathtosave, dirpath + "APIScripts\\") && File.Exists(filePathtosave))
                {
                    result["output"] = true;
                }
                else
                {
                    result["output"] = false;
                }
            }
            catch (Exception)
            {
                result["output"] = false;
            }
            return Request.CreateResponse(System.Net.HttpStatusCode.OK, result, "application/json");
        }

        /// <summary>
        /// Saves a Global script and, when one is present, its PostVariable map; both target paths
        /// are validated before anything is parsed or written.
        /// </summary>
        public System.Net.Http.HttpResponseMessage Post(string name, [FromBody] JObject testDataContent)
        {
            var generic = new GenericClass();
            JObject result = new JObject();
            JObject content = new JObject();
            string filePathtosave = dirpath + "APIScripts\\Global@" + name.Trim() + ".json";
            try
            {
                // IsInsideFolder rejects names such as ..\\x that would resolve outside APIScripts
                // or TestData\\PostVariable.
                if (!IsInsideFolder(filePathtosave, dirpath + "APIScripts\\")
                    || !IsInsideFolder(dirpath + "TestData\\PostVariable\\" + name.Trim() + ".json", dirpath + "TestData\\PostVariable\\"))
                {
                    result["success"] = false;
                    result["output"] = "Unable to create Global script because of invalid script name " + name + ".";
                    return Request.CreateResponse(System.Net.HttpStatusCode.OK, result, "application/json");
                }
                string testdatacontent = testDataContent.ToString();
                testdatacontent = testdatacontent.Substring(GenericClass.BodyCutStart, testdatacontent.Length - GenericClass.BodyCutLength);
                testdatacontent = generic.ConvertJsoninactualFormat(testdatacontent);
                JObject getfilecontent = JObject.Parse(testdatacontent);
                string relativeurl = getfilecontent["relativeURL"].ToString();
                JObject testDataParam = new JObject();
                try
                {
                    testDataParam = JObject.Parse(getfilecontent["Body"].ToString());
                }
                catch (Exception)
                {
                }
                // PostVariable text that reduces to nothing after fnRemoveSpecialCharacters skips
                // the variable file; otherwise it must parse as a JSON object or the outer catch
                // reports the parse error.
                string vardata = generic.fnRemoveSpecialCharacters(getfilecontent["PostVariable"].ToString());
                if (vardata.Trim() != "")
                {
                    JObject PostVariableparam = JObject.Parse(getfilecontent["PostVariable"].ToString());
                    if (PostVariableparam.Count > 0)
                    {
                        // This file sits directly in TestData\\PostVariable with no environment
                        // subfolder, unlike the per-environment files apipregbscriptsController
                        // writes.
                        string filepath = dirpath + "TestData\\PostVariable\\" + name.Trim() + ".json";
                        File.Create(filepath).Close();
                        string PostVariableResult = JsonConvert.SerializeObject(PostVariableparam, Newtonsoft.Json.Formatting.Indented);
                        File.WriteAllText(filepath, PostVariableResult);
                    }
                }
                // The whole parsed script, including any PostVariable, is stored indented, and an
                // existing script with the same name is overwritten.
                File.Create(filePathtosave).Close();
                string newJsonResult = JsonConvert.SerializeObject(getfilecontent, Newtonsoft.Json.Formatting.Indented);
                File.WriteAllText(filePathtosave, newJsonResult);
                result["output"] = "Global script " + name + " is successfully created.";
                result["success"] = true;
                return Request.CreateResponse(System.Net.HttpStatusCode.OK, result, "application/json");
            }
            catch (Exception e)
            {
                result["success"] = false;
                result["output"] = "Unable to create Global script because of " + e.Message;
                return Request.CreateResponse(System.Net.HttpStatusCode.OK, result, "application/json");
            }
        }

        /// <summary>
        /// Lists scripts in APIScripts: Global holds names matching Global@*.json and API holds
        /// what GetFileNamewhichNotStartedwithprefix returns for the same folder. An exception
        /// leaves only the keys set before it, possibly none.
        /// </summary>
        public System.Net.Http.HttpResponseMessage Get()
        {
            var generic = new GenericClass();
            JObject Result = new JObject();
            string scriptsdirpath = dirpath + "APIScripts\\";
            try
            {
                Result["Global"] = generic.GetFileNameBaseonPrefixandExtension(scriptsdirpath, "Global@*.json");
                Result["API"] = generic.GetFileNamewhichNotStartedwithprefix(scriptsdirpath);
            }
            catch (Exception)
            {
            }
            return Request.CreateResponse(System.Net.HttpStatusCode.OK, Result, "application/json");
        }

        /// <summary>
        /// Makes both paths absolute and gives the folder exactly one trailing separator, so
        /// C:\\A\\APIScripts2\\x.json is not taken as inside C:\\A\\APIScripts; the prefix match
        /// ignores case.
        /// </summary>
        private static bool IsInsideFolder(string path, string folder)
        {
            string fullFolder = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            return Path.GetFullPath(path).StartsWith(fullFolder, StringComparison.OrdinalIgnoreCase);
        }

    }
}
