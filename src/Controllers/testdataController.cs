using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Web.Http;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Web.Configuration;

namespace AutomationStudioAPI.Controllers
{
    public class testdataController : ApiController
    {
        /// <summary>
        /// Every path below is built by plain concatenation onto this root, so the RectjsDir
        /// setting must end with a path separator; with it unset, the root becomes just "WEB\" and
        /// resolves against the process working directory.
        /// </summary>
        public static string dirpath = WebConfigurationManager.AppSettings["RectjsDir"] + "WEB\\";

        /// <summary>
        /// Post updated data for common Test Data of particular environment
        /// This API will be used when user update the common test data from web UI
        /// </summary>
        /// <param name="env"></param>
        /// <param name="CommonTestDatacontent"></param>
        /// <returns>whether content is successfully updated or not.</returns>
        public HttpResponseMessage Post(string env, [FromBody]JObject CommonTestDatacontent)
        {
            // The response is always HTTP 200; callers tell success from failure only by the
            // "success" entry, which holds "True" or "False".
            Dictionary<string, string> save_flag_dict = new Dictionary<string, string>();
            JArray CommonTestDataJson = new JArray();
            JArray CommonTestDataJsonNew = new JArray();
            JToken jObject = null;
            JToken arr = new JArray();
            string path = dirpath + "TestData\\CommonTestData.json";
            try
            {
                string content = CommonTestDatacontent.ToString();
                // Replace with formate that accepted while parse on C#.
                if (content.Contains("\\"))
                {
                    content = GenericClass.PostedText(content);
                }
                // Parse data in Json Object.
                JObject jsonObj = JObject.Parse(content);

                    // Read data from CommonTestData.json file for parsing.
                    string filecontent = File.ReadAllText(path);
                    // Replace with formate that accepted while parse on C#.
                    if (filecontent.Contains("\\"))
                    {
                        filecontent = GenericClass.PostedText(filecontent);
                    }
                    // Pasre Data in JsonArray.
                    CommonTestDataJson = JArray.Parse(filecontent);
                // Get Length of Json Array
                int len = CommonTestDataJson.Count;
                // len is captured before the loop, but the loop always returns right after
                // removing one item and adding one, so the changed count is never reached.
                for (int i = 0; i < len; i++)
                {
                    jObject = CommonTestDataJson[i];
                    // An entry with no "Environment" key throws here and aborts the whole update,
                    // which then reports failure.
                    string jtokenennv = jObject["Environment"].ToString();
                    // Compright name of env for which content is to be updated.
                    if (jtokenennv.ToLower().Trim().Equals(env.ToLower().Trim()))
                    {
                        // The matched entry is removed and the new object is appended, so the
                        // updated environment moves to the end of the array rather than keeping
                        // its position.
                        CommonTestDataJson[i].Remove();
                        // The stored name is overwritten with the trimmed request value, so a
                        // change in case made by the caller is saved into the file.
                        jsonObj["Environment"] = env.Trim();
                        CommonTestDataJson.Add(jsonObj);
                        // Format json data.
                        string newcommontestdatajson = JsonConvert.SerializeObject(CommonTestDataJson, Formatting.Indented);
                        //Write Updated data to file.
                        File.WriteAllText(path, newcommontestdatajson);
                         // Set Json response to return
                        save_flag_dict.Add("success", true.ToString());
                        // The dictionary keys are added only once on each path, because every exit
                        // returns; a second Add of the same key would throw.
                        save_flag_dict.Add("servermessage", "Common test data is successfully updated for environment " + env);
                        return Request.CreateResponse(HttpStatusCode.OK, save_flag_dict, "application/json");
                    }
                }

            }
            catch (Exception e)
            { }

            // Set Json response to return
            save_flag_dict.Add("success", false.ToString());
            save_flag_dict.Add("servermessage", "Unable to update Common test data for environment " + env);
            return Request.CreateResponse(HttpStatusCode.OK, save_flag_dict, "application/json");
        }
        /// <summary>
        /// Post updated data for perticular Test Data of particular environment
        /// This API will be used when user update the module test data from web UI
        /// </summary>
        /// <param name="env"></param>
        /// <param name="module"></param>
        /// <param name="TestDataContent"></param>
        /// <returns>whether content is successfully updated or not.</returns>
        public HttpResponseMessage Post(string env, string module, [FromBody]JToken TestDataContent)
        {
            // The module file is rebuilt from scratch, as an object keyed by TESTID, and it
            // replaces the whole previous file.
            JObject jsonObj = new JObject();
            Dictionary<string, string> save_flag_dict = new Dictionary<string, string>();
            JToken arr = new JArray();
            string path = dirpath + "TestData\\TestCaseData\\" + env +"\\"+module+".json";
            try
            {
                // The check rejects env or module values that resolve outside TestCaseData, for
                // example a value containing "..". A rejected path reaches the catch below and
                // reports failure.
                if (!IsInsideFolder(path, dirpath + "TestData\\TestCaseData\\"))
                {
                    throw new UnauthorizedAccessException();
                }
                string testdatacontent = TestDataContent.ToString();
                // Replace with formate that accepted while parse on C#.
                if (testdatacontent.Contains("\\"))
                {
                    // Undoes the escaping of the posted text, keeping a value's own escapes; the
                    // second block never runs.
                    testdatacontent = System.Text.RegularExpressions.Regex.Unescape(testdatacontent);
                    testdatacontent = testdatacontent.Substring(GenericClass.BodyCutStart, testdatacontent.Length - GenericClass.BodyCutLength);
                }
                // Replace with formate that accepted while parse on C#.
                else if (testdatacontent.Contains("\\"))
                {
                    testdatacontent = testdatacontent.ToString().Replace("\\", "");
                    testdatacontent = testdatacontent.Substring(GenericClass.BodyCutStart, testdatacontent.Length - GenericClass.BodyCutLength);
                }
                // The form body "{[rows]}" binds as {"{": {"rows]}": ""}}; this drops what is left of
                // that wrapper around "rows]" (12 and 6 characters with CRLF line ends), then
                // prepends "[" so the rest parses as an array.
                testdatacontent = testdatacontent.Substring(10 + Environment.NewLine.Length, testdatacontent.Length - 14 - 2 * Environment.NewLine.Length).Trim();
                // Convert to json Array.
                testdatacontent = "["+testdatacontent;
                // Parse Data in json Array.
                JArray jsonarr = JArray.Parse(testdatacontent);
                // This will be used as intermediate refrence to avoid redundancy in creating JsonObject
                Dictionary<string, string> testIDencounter = new Dictionary<string, string>();
                // Each pass removes the head item, so the loop ends after exactly as many passes
                // as there are items. A TESTID seen earlier is skipped, because getJarrayforTestID
                // already gathered every row with that id on its first sight.
                while (jsonarr.Count != 0)
                {
                    // get Jtoken
                    JToken jsonobj = jsonarr[0];
                    // Get TestID Value from Jtoken
                    string TESTID = jsonarr[0]["TESTID"].ToString();
                    // According to TestID create JsonObject.
                    if (testIDencounter.ContainsKey(TESTID))
                    {
                        jsonarr.Remove(jsonobj);
                    }
                    else
                    {
                        testIDencounter.Add(TESTID, TESTID);
                        JObject newjarray = getJarrayforTestID(TESTID, jsonarr);
                        JArray TestIDdata = new JArray();
                        TestIDdata.Add(newjarray);
                        // newjarray is never null, because getJarrayforTestID always returns an
                        // object, even an empty one.
                        if (newjarray != null)
                        {
                            // The result has the shape TESTID -> [ { "1": row, "2": row, ... } ],
                            // with rows numbered in the order they appear for that id.
                            jsonObj[TESTID] = TestIDdata;
                        }
                        jsonarr.Remove(jsonobj);
                    }
                }
                // Format to data.
                var newtestdatajson = JsonConvert.SerializeObject(jsonObj, Newtonsoft.Json.Formatting.Indented);
                //Write Updated data to file.
                File.WriteAllText(path, newtestdatajson);
                // Set Json response to return
                save_flag_dict.Add("success", true.ToString());
                save_flag_dict.Add("servermessage", "Test data is updated for Module " + module + " on environment " + env);
                return Request.CreateResponse(HttpStatusCode.OK, save_flag_dict, "application/json");
            }
            catch (Exception e)
            {
            }
            // Set Json response to return
            save_flag_dict.Add("success", false.ToString());
            save_flag_dict.Add("servermessage", "Unable to update test data for Module " + module + " on environment " + env);
            return Request.CreateResponse(HttpStatusCode.OK, save_flag_dict, "application/json");
        }

        /// <summary>
        /// Get test data for particular module and environment.
        /// This data will be used to populate data in module on WEB UI. 
        /// </summary>
        /// <param name="env"></param>
        /// <param name="module"></param>
        /// <returns>Json data for particular module on env</returns>
        public HttpResponseMessage Get(string env, string module)
        {
            JObject jsonObj = new JObject();
            // Any failure, including a missing file or a rejected path, returns an empty JSON
            // object with status 200.
            string path = dirpath + "TestData\\TestCaseData\\" + env + "\\" + module + ".json";
            try
            {
                if (!IsInsideFolder(path, dirpath + "TestData\\TestCaseData\\"))
                {
                    throw new UnauthorizedAccessException();
                }
                // Read data from Module file.
                jsonObj = JObject.Parse(File.ReadAllText(path));
            }
            catch (Exception e)
            {
            }
            return Request.CreateResponse(HttpStatusCode.OK, jsonObj, "application/json");

        }


        /// <summary>
        /// Code to create json data as required at stage as user will deal with UI.
        /// </summary>
        /// <param name="UITestID"></param>
        /// <param name="IncoingTestData"></param>
        /// <returns></returns>
        public JObject getJarrayforTestID(string UITestID, JArray IncoingTestData)
        {
            // This builds an object that maps "1", "2" and so on to each row whose TESTID equals
            // UITestID, compared case-sensitively.
            JObject testcasejObj = new JObject();
            int testcount = 0;
            try
            {
                JArray testdatas = new JArray();
                int jsonlen = IncoingTestData.Count;
                for (int i = 0; i < jsonlen; i++)
                {
                    JToken jobj = new JObject();
                    // Each item is re-parsed from its text, so a non-object item throws and the
                    // catch returns whatever rows were gathered before it.
                    JObject testjobj = JObject.Parse(IncoingTestData[i].ToString());
                    string testid = testjobj["TESTID"].ToString();
                    if (UITestID.Equals(testid))
                    {
                        testcount = testcount + 1;
                        IList<string> keys = testjobj.Properties().Select(p => p.Name).ToList();
                        int len = testjobj.Count;
                        // The loop starts at index 2, so the first two properties of each row are
                        // skipped, whatever their names; the code assumes TESTID is among them.
                        // Blank values are dropped.
                        for (int j = 2; j < len; j++)
                        {
                            string key = keys[j];
                            string keyvalue = testjobj[key].ToString();
                            if (keyvalue.Trim() != "")
                            {
                                jobj[key] = keyvalue;
                            }
                        }
                        // jarray is filled but never used; the row object itself is what gets
                        // stored.
                        JArray jarray = new JArray();
                        jarray.Add(jobj);
                        testcasejObj[testcount.ToString()] = jobj;

                    }
                }
            }
            catch (Exception e)
            {
            }
            return testcasejObj;
        }

        private static bool IsInsideFolder(string path, string baseFolder)
        {
            try
            {
                // The trailing separator added to the base stops a sibling such as "TestCaseDataX"
                // from passing the prefix test.
                string basefull = Path.GetFullPath(baseFolder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
                // Because the separator is trimmed from the candidate, the base folder itself is
                // not counted as inside it. For example, an empty env gives "...TestCaseData" with
                // no separator, which is rejected.
                string full = Path.GetFullPath(path).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
                // The comparison ignores case, matching Windows path rules. Any exception from
                // GetFullPath, such as illegal characters, counts as outside.
                return full.StartsWith(basefull, StringComparison.OrdinalIgnoreCase);
            }
            catch (Exception)
            {
                return false;
            }
        }


    }
}
