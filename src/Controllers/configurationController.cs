/*
 * Merges selected fields from a posted JSON object into Configuration.json under the WEB folder
 * and reports the outcome as a success/servermessage dictionary. Each action turns the body into
 * text, runs it through GenericClass.PostedText only when it contains a backslash, and parses it.
 * It then loads the file the same way, copies the chosen keys across and rewrites the whole file
 * with indentation. The id overload picks which group of keys is copied; group 3 also updates
 * RegressionSuite.json. Every outcome is returned with HTTP 200, so callers must read the
 * "success" entry.
 */
using AutomationStudioAPI.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Web;
using System.Web.Http;
using System.Web.Configuration;
namespace AutomationStudioAPI.Controllers
{
    public class configurationController : ApiController
    {
        /// <summary>
        /// Base folder for every path here, built by plain concatenation: a RectjsDir setting of
        /// "C:\app\" gives "C:\app\WEB\". It is evaluated once, when the type initializes.
        /// </summary>
        public static string dirpath = WebConfigurationManager.AppSettings["RectjsDir"] + @"WEB\";
        /// <summary>
        /// Copies only the four execution-setup keys from the body into Configuration.json; every
        /// other key in the file keeps its current value.
        /// </summary>
        public HttpResponseMessage Post([FromBody]JObject CommonTestDatacontent)
        {
            Dictionary<string, string> keyValuePairs = new Dictionary<string, string>();
            JObject jsonObject = new JObject();
            string path = dirpath+ @"TestData\Configuration.json";
            try
            {
                string jsoncontent = CommonTestDatacontent.ToString();
                // Only text that contains a backslash is passed to PostedText; any other body is
                // parsed exactly as posted.
                if (jsoncontent.Contains("\\"))
                {
                    jsoncontent = GenericClass.PostedText(jsoncontent);
                }
                JObject jsonObjectRecievedData = JObject.Parse(jsoncontent);

                // The file is read, and conditionally passed through PostedText, after the body is
                // parsed, so a malformed body fails before the file is touched.
                string json = System.IO.File.ReadAllText(path);
                if (json.Contains("\\"))
                {
                    json = GenericClass.PostedText(json);
                }
                jsonObject = JObject.Parse(json);
                // The JObject indexer returns null for a key the body lacks rather than throwing,
                // so a partial body still reaches the write.
                jsonObject["DefaultEnvironment"] = jsonObjectRecievedData["DefaultEnvironment"];
                jsonObject["DefaultBrowser"] = jsonObjectRecievedData["DefaultBrowser"];
                jsonObject["DashboardHistoryCount"] = jsonObjectRecievedData["DashboardHistoryCount"];
                jsonObject["DashboardTotalDayCount"] = jsonObjectRecievedData["DashboardTotalDayCount"];

                string output = JsonConvert.SerializeObject(jsonObject, Newtonsoft.Json.Formatting.Indented);
                // The file is overwritten in full; a failure here or earlier leaves the catch to
                // build the error reply.
                System.IO.File.WriteAllText(path, output);
              
                keyValuePairs.Add("success", true.ToString());
                keyValuePairs.Add("servermessage", "Execution setup configuration is successfully updated.");
                return Request.CreateResponse(HttpStatusCode.OK, keyValuePairs, "application/json");
            }
            catch (Exception ex)
            {
                keyValuePairs.Add("success", false.ToString());
                keyValuePairs.Add("servermessage", "Unable to update Execution setup configuration because of " + ex.Message);
            }
            // Reached only from the catch, so the reply carries success "False" and the exception
            // text, still with status 200.
            return Request.CreateResponse(HttpStatusCode.OK, keyValuePairs, "application/json");
        }

        /// <summary>
        /// id chooses the group of keys copied from the body: 1 hub host and port, 2 report header
        /// name and colours, 3 mail sender and receiver. Any other id copies nothing, but the file
        /// is still re-serialized and rewritten.
        /// </summary>
        public HttpResponseMessage Post(int id, [FromBody]JObject CommonTestDatacontent)
        {
            Dictionary<string, string> keyValuePairs = new Dictionary<string, string>();
            JObject jsonObject = new JObject();
            string path = dirpath+@"TestData\Configuration.json";
            try
            {
                string jsoncontent = CommonTestDatacontent.ToString();
                if (jsoncontent.Contains("\\"))
                {
                    jsoncontent = GenericClass.PostedText(jsoncontent);
                }
                JObject jsonObjectRecievedData = JObject.Parse(jsoncontent);
                
                string json = System.IO.File.ReadAllText(path);
                if (json.Contains("\\"))
                {
                    json = GenericClass.PostedText(json);
                }
                jsonObject = JObject.Parse(json);
                if (id==1)
                {
                    jsonObject["HUBMachineName"] = jsonObjectRecievedData["HUBMachineName"];
                    jsonObject["HUBPort"] = jsonObjectRecievedData["HUBPort"];
                }
                if (id == 2)
                {
                    jsonObject["ReportingHeaderName"] = jsonObjectRecievedData["ReportingHeaderName"];
                    jsonObject["HeaderColorCode"] = jsonObjectRecievedData["HeaderColorCode"];
                    jsonObject["SubHeaderColorCode"] = jsonObjectRecievedData["SubHeaderColorCode"];
                }
                if (id == 3)
                {
                    jsonObject["SenderEmail"] = jsonObjectRecievedData["SenderEmail"];
                    jsonObject["SenderPassword"] = jsonObjectRecievedData["SenderPassword"];
                    jsonObject["ReceiverEmail"] = jsonObjectRecievedData["ReceiverEmail"];
                    string regressionPath = dirpath +@"TestSuite\RegressionSuite.json";
                    // A missing regression suite file starts from an object with an empty
                    // TestSuite array, so the mail keys can still be saved.
                    JObject regressionSuiteInfo = JObject.Parse(System.IO.File.Exists(regressionPath) ? System.IO.File.ReadAllText(regressionPath) : "{\"TestSuite\":[]}");
                    // Saving the mail settings always switches the regression suite's EmailOption
                    // to YES.
                    regressionSuiteInfo["EmailOption"] = "YES";
                    regressionSuiteInfo["FormEmailAddress"] = jsonObjectRecievedData["SenderEmail"];
                    regressionSuiteInfo["FEmailPassword"] = jsonObjectRecievedData["SenderPassword"];
                    regressionSuiteInfo["ReceiverEmailAddress"] = jsonObjectRecievedData["ReceiverEmail"];
                    string outputRegression = JsonConvert.SerializeObject(regressionSuiteInfo, Newtonsoft.Json.Formatting.Indented);
                    // The regression file is written before Configuration.json, so if the later
                    // write throws, the regression change is already on disk while the reply
                    // reports failure.
                    System.IO.File.WriteAllText(regressionPath, outputRegression);
                }
                string output = JsonConvert.SerializeObject(jsonObject, Newtonsoft.Json.Formatting.Indented);
                System.IO.File.WriteAllText(path, output);

               
                keyValuePairs.Add("success", true.ToString());
                keyValuePairs.Add("servermessage", "Configuration file is successfully updated.");
                return Request.CreateResponse(HttpStatusCode.OK, keyValuePairs, "application/json");
            }
            catch (Exception ex)
            {
                keyValuePairs.Add("success", false.ToString());
                keyValuePairs.Add("servermessage", "Unable to update configuration file because of "+ex.Message);
            }
            return Request.CreateResponse(HttpStatusCode.OK, keyValuePairs, "application/json");
        }
    }
}
