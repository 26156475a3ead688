/*
 * Reads and writes test-script files and per-environment test data under WEB. One GET returns the
 * script array from the file that GenericClass.GetFileNameFromFolder picks in a test-case folder.
 * Another GET returns one test ID's entry from TestData\TestCaseData\<env>\<module>.json, and POST
 * rewrites a script file from the request body as indented JSON. Each path is checked with
 * IsInsideFolder before it is read or written.
 */
using System;
using System.Net;
using System.Net.Http;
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
    public class updatetestscriptController : ApiController
    {
        /// <summary>
        /// Same root as the other controllers: RectjsDir followed by WEB\.
        /// </summary>
        public static string dirpath = System.Web.Configuration.WebConfigurationManager.AppSettings["RectjsDir"] + "WEB\\";

        /// <summary>
        /// The folder path ends with a separator so the file name returned by GetFileNameFromFolder
        /// can be appended directly. A read or parse failure answers with success False and the
        /// exception's message.
        /// </summary>
        public HttpResponseMessage Get(string module, string testid)
        {
            JToken json = new JArray();
            try
            {
                string filepath = dirpath + "Modules\\" + module + "\\" + testid + "\\";
                if (!IsInsideFolder(filepath, dirpath + "Modules"))
                {
                    // A path outside Modules gets an empty array, not an error message.
                    return Request.CreateResponse(HttpStatusCode.OK, json, "application/json");
                }
                GenericClass genericObject = new GenericClass();
                string filename = genericObject.GetFileNameFromFolder(filepath);
                string contents = System.IO.File.ReadAllText(filepath + filename);
                //convert string to jobject
                json = JArray.Parse(contents);
                // The file must hold a JSON array; an object throws in JArray.Parse and the catch
                // reports the failure.
                return Request.CreateResponse(HttpStatusCode.OK, json, "application/json");
            }
            catch (Exception x)
            {
                return Request.CreateResponse(HttpStatusCode.OK, new Dictionary<string, string> { { "success", false.ToString() }, { "servermessage", "Unable to read test script file on server. " + x.Message } }, "application/json");
            }
            return Request.CreateResponse(HttpStatusCode.OK, json, "application/json");
        }

        /// <summary>
        /// Returns the value stored under testid in the module's data file for env, e.g. env "QA"
        /// and module "Login" read TestData\TestCaseData\QA\Login.json. Any failure, including a
        /// missing or unparsable file, returns an empty array.
        /// </summary>
        public HttpResponseMessage Get(string env, string module, string testid)
        {
            JObject output = new JObject();
            JToken json = new JArray();
            try
            {
                string testdatapath = dirpath + "TestData\\TestCaseData\\" + env + "\\" + module + ".json";
                if (!IsInsideFolder(testdatapath, dirpath + "TestData\\TestCaseData"))
                {
                    return Request.CreateResponse(HttpStatusCode.OK, json, "application/json");
                }
                GenericClass genericObject = new GenericClass();
                string contents = System.IO.File.ReadAllText(testdatapath);
                //convert string to jobject
                output = JObject.Parse(contents);
                //Data
                json = output[testid];

                return Request.CreateResponse(HttpStatusCode.OK, json, "application/json");
            }
            catch (Exception x)
            {
            }
            return Request.CreateResponse(HttpStatusCode.OK, json, "application/json");
        }

        /// <summary>
        /// Writes the posted script to &lt;module&gt;\&lt;testId&gt;\&lt;testcasename&gt;.json.
        /// With no testcasename, the newest file in the folder is overwritten under its own name.
        /// </summary>
        public HttpResponseMessage Post(string module, string testId, String testcasename, string test, [FromBody]JObject json)
        {
            Dictionary<string, string> messagedata = new Dictionary<string, string>();
            GenericClass genericObject = new GenericClass();
            string filepath = dirpath + "Modules\\" + module + "\\" + testId;
            // This test and the name lookup run before the try block, so their exceptions are not
            // turned into a failure message.
            if (!IsInsideFolder(filepath, dirpath + "Modules"))
            {
                messagedata.Add("success", false.ToString());
                messagedata.Add("servermessage", "Unable to update test script file on server.");
                return Request.CreateResponse(HttpStatusCode.OK, messagedata, "application/json");
            }
            if (testcasename == null)
            {
                testcasename = genericObject.GetLatestFilefromFolder(filepath);
                // The extension is stripped so that the ".json" added below isn't doubled.
                if (testcasename.Contains(".json"))
                {
                    testcasename = testcasename.Replace(".json", "");
                }
            }
            string FileWritePath = filepath + "\\" + testcasename + ".json";
            // Rejects names that climb out of the test-case folder, e.g. "..\other".
            if (!IsInsideFolder(FileWritePath, filepath))
            {
                messagedata.Add("success", false.ToString());
                messagedata.Add("servermessage", "Unable to update test script file on server.");
                return Request.CreateResponse(HttpStatusCode.OK, messagedata, "application/json");
            }

            try
            {
                // The body passes through PostedText when it has a backslash, then through
                // ConvertJsoninactualFormat, and the result is wrapped in brackets so it parses as
                // an array; if the converted text is one object, the file holds a one-element
                // array.
                string rss = json.ToString();
                if (rss.Contains("\\"))
                {
                    rss = GenericClass.PostedText(rss);
                }
                rss = genericObject.ConvertJsoninactualFormat(rss);
                rss = "[" + rss + "]";

                JArray parseObject = new JArray();
                try
                {
                    // Text that still isn't valid JSON leaves the file untouched and returns the
                    // failure message.
                    parseObject = JArray.Parse(rss);
                }
                catch (Exception ex)
                {
                    messagedata.Add("success", false.ToString());
                    messagedata.Add("servermessage", "Unable to update test script file on server.");
                    return Request.CreateResponse(HttpStatusCode.OK, messagedata, "application/json");
                }
                string outputjson = Newtonsoft.Json.JsonConvert.SerializeObject(parseObject, Newtonsoft.Json.Formatting.Indented);
                // WriteAllText creates the file or replaces its whole content.
                System.IO.File.WriteAllText(FileWritePath, outputjson);
                messagedata.Add("success", true.ToString());
                messagedata.Add("servermessage", "Test script is successfully updated.");
                return Request.CreateResponse(HttpStatusCode.OK, messagedata, "application/json");
            }
            catch (Exception ex)
            {
                messagedata.Add("success", false.ToString());
                messagedata.Add("servermessage", "Unable to update test script file on server.");


            }
            return Request.CreateResponse(HttpStatusCode.OK, messagedata, "application/json");


        }

        /// <summary>
        /// Same containment check as in the other controllers: both paths are resolved with
        /// GetFullPath and compared case-insensitively against the base plus a separator.
        /// </summary>
        private static bool IsInsideFolder(string path, string baseFolder)
        {
            string root = Path.GetFullPath(baseFolder).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            return Path.GetFullPath(path).StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }

    }
}
