/*
 * Reads, edits and rewrites the JSON configuration file TestData\Configuration.json under the API
 * folder. Each write endpoint serializes the request body and passes it through
 * GenericClass.PostedText when it contains a backslash, then parses it. It loads the file the same
 * way, changes one section and writes the whole document back indented. The file is the only state
 * the endpoints share, and each call rereads it, so a change made by one endpoint is seen by the
 * next. Every outcome, including failure, returns HTTP 200 with a success flag and a
 * servermessage.
 */
using AutomationStudioAPI.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Collections.Generic;
using System.IO;
using System.Web;
using System.Web.Http;
using System.Web.Configuration;

namespace AutomationStudioAPI.Controllers
{
    public class apiconfigController : ApiController
    {
        /// <summary>
        /// Built once from the RectjsDir app setting, used as given, so the setting must end with a
        /// path separator for API\ to land inside it.
        /// </summary>
        public static string dirpath = WebConfigurationManager.AppSettings["RectjsDir"] + "API\\";
        /// <summary>
        /// Updates the section picked by id: 0 execution, 1 environments, 2 HTTP headers, 3
        /// reporting, 4 email. Ids 0, 3 and 4 copy three named fields into the existing section,
        /// while ids 1 and 2 replace the section with the whole body. Any other id rewrites the
        /// parsed file with no section edited and still reports success.
        /// </summary>
        public HttpResponseMessage Post(int id, [FromBody] JObject testDataContent)
        {
            // Dictionary values are strings, so success reaches the client as "True" or "False"
            // rather than the JSON boolean the other endpoints in this controller send.
            Dictionary<string, string> data = new Dictionary<string, string>();
            JObject jsonvariable = new JObject();
            string filepath = dirpath + @"TestData\Configuration.json";
            try
            {
                //Parameterized test data.
                string scenarioData = testDataContent.ToString();
                if (scenarioData.Contains("\\"))
                {
                    scenarioData = GenericClass.PostedText(scenarioData);
                }

                JObject jsonobjTestData = JObject.Parse(scenarioData);


                string original = File.ReadAllText(filepath);
                if (original.Contains("\\"))
                {
                    original = GenericClass.PostedText(original);
                }
                jsonvariable = JObject.Parse(original);

                if (id == 0)//Execution configuration values update
                {
                    // The section must already exist, because a missing one yields null and the
                    // next access throws into the catch. A field absent from the body is stored as
                    // JSON null rather than skipped. Ids 3 and 4 follow the same rule.
                    jsonvariable["EXECUTIONSETUP"]["DefaultEnvironment"] = jsonobjTestData["DefaultEnvironment"];
                    jsonvariable["EXECUTIONSETUP"]["DashboardHistoryCount"] = jsonobjTestData["DashboardHistoryCount"];
                    jsonvariable["EXECUTIONSETUP"]["DashboardTotalDayCount"] = jsonobjTestData["DashboardTotalDayCount"];
                }

                if (id == 1)//Environment configuration values update
                {
                    // Environments, and for id 2 header entries, that are not included in the body
                    // are dropped from the file.
                    jsonvariable["ENVIRONMENTSETUP"] = jsonobjTestData;
                }

                if (id == 2)//Application header configuration values update
                {
                    jsonvariable["HTTPHEADER"] = jsonobjTestData;

                }

                if (id == 3)//Reporting configuration values update
                {
                    jsonvariable["REPORTINGSETUP"]["ReportingHeaderName"] = jsonobjTestData["ReportingHeaderName"];
                    jsonvariable["REPORTINGSETUP"]["HeaderColorCode"] = jsonobjTestData["HeaderColorCode"];
                    jsonvariable["REPORTINGSETUP"]["SubHeaderColorCode"] = jsonobjTestData["SubHeaderColorCode"];
                }

                if (id == 4)//Email configuration values update
                {
                    jsonvariable["EMAILSETUP"]["SenderEmail"] = jsonobjTestData["SenderEmail"];
                    jsonvariable["EMAILSETUP"]["SenderPassword"] = jsonobjTestData["SenderPassword"];
                    jsonvariable["EMAILSETUP"]["ReceiverEmail"] = jsonobjTestData["ReceiverEmail"];
                }


                var output = JsonConvert.SerializeObject(jsonvariable, Formatting.Indented);
                File.WriteAllText(filepath, output);

                data.Add("success", true.ToString());
                data.Add("servermessage", "Configuration file is successfully updated.");
                return Request.CreateResponse(HttpStatusCode.OK, data, JsonMediaTypeFormatter.DefaultMediaType);
            }
            catch (Exception e)
            {
                data.Add("success", false.ToString());
                data.Add("servermessage", "Unable to update configuration file because of " + e.Message);
            }
            return Request.CreateResponse(HttpStatusCode.OK, data, JsonMediaTypeFormatter.DefaultMediaType);
        }

        /// <summary>
        /// Adds or replaces one environment entry keyed by the trimmed env and leaves the others as
        /// they are; for example, env " QA " stores the body under "QA". A missing ENVIRONMENTSETUP
        /// section or a null env throws and is reported as a failure.
        /// </summary>
        public HttpResponseMessage Post(string env, [FromBody] JObject testDataContent)
        {
            JObject data = new JObject();
            JObject jsonvariable = new JObject();
            string filepath = dirpath + @"TestData\Configuration.json";
            try
            {
                //Parameterized test data.
                string scenarioData = testDataContent.ToString();
                if (scenarioData.Contains("\\"))
                {
                    scenarioData = GenericClass.PostedText(scenarioData);
                }
                JObject jsonobjTestData = JObject.Parse(scenarioData);

                string original = File.ReadAllText(filepath);
                if (original.Contains("\\"))
                {
                    original = GenericClass.PostedText(original);
                }
                jsonvariable = JObject.Parse(original);

                jsonvariable["ENVIRONMENTSETUP"][env.Trim()] = jsonobjTestData;

                var output = JsonConvert.SerializeObject(jsonvariable, Formatting.Indented);
                File.WriteAllText(filepath, output);

                data["success"] = true;
                data["servermessage"] = "Component URI is successfully updated.";
                return Request.CreateResponse(HttpStatusCode.OK, data, JsonMediaTypeFormatter.DefaultMediaType);
            }
            catch (Exception e)
            {
                data["success"] = false;
                data["servermessage"] = "Unable to update configuration file because of " + e.Message;
            }
            return Request.CreateResponse(HttpStatusCode.OK, data, JsonMediaTypeFormatter.DefaultMediaType);
        }
        /// <summary>
        /// Returns the configuration parsed from the file text as read, without the PostedText
        /// step. On failure the object holds only success and servermessage, because the parse
        /// result is assigned only after it succeeds.
        /// </summary>
        public HttpResponseMessage Get()
        {
            JObject objConfiguration = new JObject();
            string filepath = dirpath + @"TestData\Configuration.json";

            try
            {
                objConfiguration = JObject.Parse(File.ReadAllText(filepath));
            }
            catch (Exception e) {
                objConfiguration["success"] = false;
                objConfiguration["servermessage"] = "Unable to read configuration file because of " + e.Message;
            }
            return Request.CreateResponse(HttpStatusCode.OK, objConfiguration, JsonMediaTypeFormatter.DefaultMediaType);
        }
        /// <summary>
        /// This GET removes the environment named env from ENVIRONMENTSETUP and rewrites the file.
        /// </summary>
        public HttpResponseMessage Get(string env)
        {
            JObject data = new JObject();
            JObject jsonvariable = new JObject();
            string filepath = dirpath + @"TestData\Configuration.json";
            
            try
            {
                string original = File.ReadAllText(filepath);
                if (original.Contains("\\"))
                {
                    original = GenericClass.PostedText(original);
                }
                jsonvariable = JObject.Parse(original);
                // Round-tripping the section through text gives a separate object. A missing or
                // non-object section throws here and is reported as the environment not existing.
                JObject json = JObject.Parse(jsonvariable["ENVIRONMENTSETUP"].ToString());
                // Remove matches keys exactly and case-sensitively, and env is not trimmed here as
                // it is in Post, so " QA" does not match "QA". The early return skips the write,
                // leaving the file untouched.
                if (!json.Remove(env))
                {
                    data["success"] = false;
                    data["servermessage"] = "Environment " + env + " does not exist on server.";
                    return Request.CreateResponse(HttpStatusCode.OK, data, JsonMediaTypeFormatter.DefaultMediaType);
                }

                jsonvariable["ENVIRONMENTSETUP"] = json;

                var output = JsonConvert.SerializeObject(jsonvariable, Formatting.Indented);
                File.WriteAllText(filepath, output);

                data["success"] = true;
                data["servermessage"] = "Environment is successfully deleted";
                return Request.CreateResponse(HttpStatusCode.OK, data, JsonMediaTypeFormatter.DefaultMediaType);
            }
            catch (Exception)
            {
                // Any exception, such as an unreadable file, gets this same not-found message.
                data["success"] = false;
                data["servermessage"] = "Environment " + env + " does not exist on server.";
            }
            return Request.CreateResponse(HttpStatusCode.OK, data, JsonMediaTypeFormatter.DefaultMediaType);
        }

    }
}
