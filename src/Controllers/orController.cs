using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Web.Http;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Web;
using RestSharp;
using System.Web.Configuration;

namespace AutomationStudioAPI.Controllers
{
    public class orController : ApiController
    {
        /// <summary>
        /// All paths are built by plain concatenation onto this root, so RectjsDir must end with a
        /// path separator.
        /// </summary>
        public static string dirpath = WebConfigurationManager.AppSettings["RectjsDir"] + "WEB\\";

        /// <summary>
        /// Get default locator for screen.
        /// This API will be used to populate locator property on webui the very first time when user launch the webpage.
        /// </summary>
        /// <param name="ilocatorname"></param>
        /// <param name="id"></param>
        /// <returns></returns>
        public HttpResponseMessage Get(string ilocatorname,int id)
        {
            // The "success" flag is false when the file cannot be read or the screen is missing;
            // then there is no "locatorlist".
            JObject flag_dict =new JObject();
            flag_dict["success"] = false;
            JObject p_dict = new JObject();
            JArray k_arr = new JArray();
            JToken key = new JArray();
            GenericClass generic_obj = new GenericClass();
            try
            {
                string path = dirpath + "OR\\OR.json";
                string f = File.ReadAllText(path);
                // This rewrite runs only when the text contains three consecutive backslashes. It
                // also removes all whitespace from the text, then cuts 18 characters from the
                // front and 14 from the end and prepends "[".
                if (f.Contains("\\\\\\"))
                {
                    f = f.ToString().Replace("\\\\\\", "");
                    f = f.ToString().Replace("\\", "");
                    f = System.Text.RegularExpressions.Regex.Replace(f, @"\s", "");
                    f = f.Substring(18, f.Length - 32);
                    f = "[" + f;
                }
                JObject v_dict;
                try
                {
                    k_arr = JArray.Parse(f);
                }
                catch (Exception e)
                {
                    // On a parse failure the text is reformatted once by GenericClass and parsed
                    // again. If that second parse also fails, the outer catch handles it.
                    f = generic_obj.UpdateJsonContentinCorrectFormat(f);
                    k_arr = JArray.Parse(f);
                }
                

                // Only the first array element is read. A missing screen name gives a null token,
                // which makes the parse fail and sends the request to the catch.
                key = k_arr[0][ilocatorname];
                v_dict = JObject.Parse(key.ToString());
                foreach (var prop in v_dict.Properties())
                {
                    try
                    {
                        string k = prop.Name;
                        string v = prop.Value.ToString();
                        // The result keeps only the properties with blank values, and maps each
                        // name to itself.
                        if (v.Trim() == "")
                        {
                            p_dict[k] = k;
                        }
                    }
                    catch (Exception e)
                    {
                    }
                }
                flag_dict["success"] = true;
                flag_dict["locatorlist"] = p_dict;
                return Request.CreateResponse(HttpStatusCode.OK, flag_dict, "application/json");
            }
            catch (Exception e)
            {
                flag_dict["success"] = false;
            }
            return Request.CreateResponse(HttpStatusCode.OK, flag_dict, "application/json");
        }

        /// <summary>
        /// Post updated locator data to particular screen.
        /// This API will be used when user update the json array for particular locator to the locator file.
        /// </summary>
        /// <param name="ilocatorname"></param>
        /// <param name="orcontent"></param>
        /// <returns></returns>
        public HttpResponseMessage Post(string ilocatorname, [FromBody]JArray orcontent)
        {
            // This runs the same transform as Get, but on the posted array. The response is the
            // map of blank properties, or an empty object on any failure, always with status 200.
            JObject p_dict = new JObject();
            JArray k_arr = new JArray();
            JToken key = new JArray();
            GenericClass generic_obj = new GenericClass();
            try
            {
                string content = orcontent.ToString();
                if (content.Contains("\\\\\\"))
                {
                    content = content.ToString().Replace("\\\\\\","");
                    content = content.ToString().Replace("\\", "");
                    // This removes all whitespace once the triple-backslash form is detected.
                    content = System.Text.RegularExpressions.Regex.Replace(content, @"\s", "");
                    content = content.Substring(18, content.Length - 32);
                    content = "[" + content;
                }
                JObject v_dict;
                try
                {
                    k_arr = JArray.Parse(content);
                }
                catch (Exception e)
                {
                    content = generic_obj.UpdateJsonContentforOR(content);
                    k_arr = JArray.Parse(content);
                }
                key = k_arr[0][ilocatorname];
                v_dict = JObject.Parse(key.ToString());
                foreach (var prop in v_dict.Properties())
                {
                    try
                    {
                        string k = prop.Name;
                        string v = prop.Value.ToString();
                        if (v.Trim()=="")
                        {
                            p_dict[k] = k;
                        }
                    }
                    catch (Exception e)
                    {
                    }
                }
                return Request.CreateResponse(HttpStatusCode.OK, p_dict, "application/json");
            }
            catch (Exception e)
            {
            }
            return Request.CreateResponse(HttpStatusCode.OK, p_dict, "application/json");
        }

        /// <summary>
        /// Post locator data for particular locator.
        /// This API will be used when user update the locator data from web UI for particular ilocatorname.
        /// </summary>
        /// <param name="orcontent"></param>
        /// <returns></returns>
        public HttpResponseMessage Post([FromBody]JObject orcontent)
        {
            Dictionary<string, string> save_flag_dict = new Dictionary<string, string>();
            JArray locatordata = new JArray();
            JArray jsonarr = new JArray();
            GenericClass gneric_obj = new GenericClass();
            try
            {
                string content = orcontent.ToString();
                if (content.Contains("\\"))
                {
                    content = GenericClass.PostedText(content);
                }
                content = gneric_obj.ConvertJsoninactualFormat(content);

                JObject jsonObj = new JObject();
                try
                {
                    jsonObj = JObject.Parse(content);
                }
                catch (Exception e)
                {
                    save_flag_dict.Add("success", false.ToString());
                    save_flag_dict.Add("servermessage", "Unable to Update Locator Property--"+e.Message);
                    return Request.CreateResponse(HttpStatusCode.OK, save_flag_dict, "application/json");
                }
                // The body must hold under "0" the keys oldName, oldValue, newName and newValue. A
                // missing key throws and is reported with the exception message.
                String oldName = jsonObj["0"]["oldName"].ToString().Trim();
                String oldValue = jsonObj["0"]["oldValue"].ToString();
                String newName = jsonObj["0"]["newName"].ToString().Trim();
                String newValue = jsonObj["0"]["newValue"].ToString();

                 string path = dirpath + "OR\\OR.json";
                string fcontent = File.ReadAllText(path);
                try
                {
                    locatordata = JArray.Parse(fcontent);
                }
                catch (Exception e)
                {
                    fcontent = gneric_obj.UpdateJsonContentinCorrectFormat(fcontent);
                    locatordata = JArray.Parse(fcontent);
                }
                // The old entry is kept and set to "newName||newValue". For example, with oldName
                // A, oldValue x, newName B and newValue y, this gives A.x = "B||y" and B.y = "".
                locatordata[0][oldName][oldValue] = newName + "||" + newValue;
                // This throws if newName is not already a screen under element 0, and then nothing
                // is written. The old entry was changed only in memory.
                locatordata[0][newName][newValue] = "";
                // Format to data.
                var orjson = JsonConvert.SerializeObject(locatordata, Newtonsoft.Json.Formatting.Indented);
                //Write Updated data to file.
                File.WriteAllText(path, orjson);
                save_flag_dict.Add("success", true.ToString());
                save_flag_dict.Add("servermessage", "Locator property is successfully updated.");
                return Request.CreateResponse(HttpStatusCode.OK, save_flag_dict, "application/json");
            }
            catch (Exception e)
            {
                save_flag_dict.Add("success", false.ToString());
                save_flag_dict.Add("servermessage", "Unable to Update Locator Property--"+e.Message);
            }
            return Request.CreateResponse(HttpStatusCode.OK, save_flag_dict, "application/json");
        }

        public void Put(int id, [FromBody]string value)
        {
        }
        /* Environment Configuration APIs */

        /// <summary>
        /// Delete particular Environment(Env will be the name of environment).
        /// This API will be used when user want to delete particular environment and associated test data and test data related summary report.
        /// </summary>
        /// <param name="env"></param>
        /// <returns></returns>
        public HttpResponseMessage Get(string env)
        {
            Dictionary<string, string> save_flag_dict = new Dictionary<string, string>();
            bool result = false;
            string folderpath = dirpath + "TestData\\TestCaseData\\" + env;
            string reportfolderpathenviornment = dirpath + "Reports\\TestSuiteSummaryfile\\" + env;
            string reportfolderpath_to_deleteallfile = dirpath+"Reports\\TestSuiteSummaryfile\\";
            string pathofcommontestdata = dirpath + "TestData\\CommonTestData.json";
            string pathofconfiguration = dirpath + "TestData\\Configuration.json";
            // Both env-derived folders must resolve inside their base folders before anything is
            // deleted. An empty env resolves to the base itself and is rejected.
            if (!IsInsideFolder(folderpath, dirpath + "TestData\\TestCaseData\\") || !IsInsideFolder(reportfolderpathenviornment, reportfolderpath_to_deleteallfile))
            {
                save_flag_dict.Add("success", false.ToString());
                save_flag_dict.Add("servermessage", "Unable to delete Environment with associated file and folder.");
                return Request.CreateResponse(HttpStatusCode.OK, save_flag_dict, "application/json");
            }
            // The steps run in order with no rollback. Folder and report deletions happen before
            // the configuration and CommonTestData updates, and the response reflects only the
            // last step.
            GenericClass generic_obj = new GenericClass();
            // Delete TestData Related Folder i.e. folder under "TestData\\TestCaseData\\"
            generic_obj.DeleteFolder(folderpath);
            // Delete TestData Related SummaryReport Folder i.e. folder under "Reports\\TestSuiteSummaryfile"
            generic_obj.DeleteFolder(reportfolderpathenviornment);
            // Delete AllReports(Html) that related to particular Environment. 
            generic_obj.DeleteselectedFilebaseonPartialName(reportfolderpath_to_deleteallfile, env);
            // Set Default environment to first available environment.
            generic_obj.SetConfigurationFileafterDeleteonEnv(pathofconfiguration,env);
            // Remove environment from CommonTestData.json file
            result = generic_obj.RempveEnvfromCommonTestData(pathofcommontestdata, env);
            if (result)
            {
                // Set Json response to return
                save_flag_dict.Add("success", true.ToString());
                save_flag_dict.Add("servermessage", "Environment and associated file and folder are successfully deleted.");
            }
            else
            {
                // Set Json response to return
                save_flag_dict.Add("success", false.ToString());
                save_flag_dict.Add("servermessage", "Unable to delete Environment with associated file and folder.");
            }
           return Request.CreateResponse(HttpStatusCode.OK, save_flag_dict, "application/json");
        }


        /// <summary>
        /// Create copy of environment and associated file and folder.
        /// This API will be used when user want to create copy of environment and associated test data, test data related summary report.
        /// </summary>
        /// <param name="env"></param>
        /// <param name="envcopy"></param>
        /// <returns></returns>
        public HttpResponseMessage Get(string env,string envcopy)
        {
            Dictionary<string, string> save_flag_dict = new Dictionary<string, string>();
            bool result = false;
            string sourceFile = dirpath + "TestData\\TestCaseData\\" + env + "\\";
            string destinationFile = dirpath + "TestData\\TestCaseData\\" + envcopy + "\\";
            string pathofcommontestdata = dirpath + "TestData\\CommonTestData.json";
            // The trailing separators are trimmed before the check, so the folders themselves are
            // tested. An empty name resolves to the base and is rejected.
            if (!IsInsideFolder(sourceFile, dirpath + "TestData\\TestCaseData\\") || !IsInsideFolder(destinationFile, dirpath + "TestData\\TestCaseData\\"))
            {
                save_flag_dict.Add("success", false.ToString());
                save_flag_dict.Add("servermessage", "Unable to create new Environment copy.");
                return Request.CreateResponse(HttpStatusCode.OK, save_flag_dict, "application/json");
            }
            // The folders are copied first. If adding the copy to CommonTestData then fails, the
            // copied folder stays and failure is reported.
            GenericClass generic_obj = new GenericClass();
            // Copy TestData Related Folder i.e. folder under "TestData\\TestCaseData\\"
            generic_obj.CopyFileandFolder(sourceFile, destinationFile);
            // Create Environment copy in CommonTestData.json file
            result = generic_obj.AddEnvironmentCopy(pathofcommontestdata, env, envcopy);
            if (result)
            {
                // Set Json response to return
                save_flag_dict.Add("success", true.ToString());
                save_flag_dict.Add("servermessage", "New Environment is successfully created.");
            }
            else
            {
                // Set Json response to return
                save_flag_dict.Add("success", false.ToString());
                save_flag_dict.Add("servermessage", "Unable to create new Environment copy.");
            }
            return Request.CreateResponse(HttpStatusCode.OK, save_flag_dict, "application/json");
        }


        /// <summary>
        /// Rename Env and associated file and folder.
        /// This API will be used when user want to rename environment with associated test data, test data related summary report.
        /// </summary>
        /// <param name="oldname"></param>
        /// <param name="newname"></param>
        /// <returns></returns>
        public HttpResponseMessage Get(string oldname, string newname, string id)
        {
            Dictionary<string, string> save_flag_dict = new Dictionary<string, string>();
            bool result = false;
            string fromfolderpath = dirpath + "TestData\\TestCaseData\\" + oldname;
            string tofolderpath = dirpath + "TestData\\TestCaseData\\" + newname;
            string reportfromfolderpath = dirpath + "Reports\\TestSuiteSummaryfile\\" + oldname;
            string reporttofolderpath = dirpath + "Reports\\TestSuiteSummaryfile\\" + newname;
            string reportfolderpath_to_renamehtmlfile = dirpath + "Reports\\TestSuiteSummaryfile\\";
            string pathofcommontestdata = dirpath + "TestData\\CommonTestData.json";
            string pathofconfiguration = dirpath + "TestData\\Configuration.json";
            // All four source and target folders must resolve inside their base folders before any
            // rename starts.
            if (!IsInsideFolder(fromfolderpath, dirpath + "TestData\\TestCaseData\\") || !IsInsideFolder(tofolderpath, dirpath + "TestData\\TestCaseData\\")
                || !IsInsideFolder(reportfromfolderpath, reportfolderpath_to_renamehtmlfile) || !IsInsideFolder(reporttofolderpath, reportfolderpath_to_renamehtmlfile))
            {
                save_flag_dict.Add("success", false.ToString());
                save_flag_dict.Add("servermessage", "Unable to update Environment name.");
                return Request.CreateResponse(HttpStatusCode.OK, save_flag_dict, "application/json");
            }
            // The renames run in order with no rollback. Only the outcome of the final
            // CommonTestData rename decides "success".
            GenericClass generic_obj = new GenericClass();
            // Rename TestData Related SummaryReport Folder i.e. folder under "Reports\\TestSuiteSummaryfile"
            generic_obj.RenameFolder(reportfromfolderpath, reporttofolderpath);
            // Rename TestData Related Folder i.e. folder under "TestData\\TestCaseData\\"
            generic_obj.RenameFolder(fromfolderpath, tofolderpath);
            // Rename AllReports(Html) that related to particular Environment. 
            generic_obj.RenameFilebaseonPartialName(reportfolderpath_to_renamehtmlfile,oldname,newname);
            generic_obj.RenameFilebaseonPartialName(reporttofolderpath + "\\", oldname, newname);
            // Rename Environment in Configuration file.
            generic_obj.SetConfigurationFileafterRenameEnv(pathofconfiguration,oldname,newname);
            // Rename environment in CommonTestData.json file
            result = generic_obj.RenameEnvfromCommonTestData(pathofcommontestdata, oldname, newname);
            if (result)
            {
                // Set Json response to return
                save_flag_dict.Add("success", true.ToString());
                save_flag_dict.Add("servermessage", "Environment Name is successfully updated.");
            }
            else
            {
                // Set Json response to return
                save_flag_dict.Add("success", false.ToString());
                save_flag_dict.Add("servermessage", "Unable to update Environment name.");
            }
            return Request.CreateResponse(HttpStatusCode.OK, save_flag_dict, "application/json");
        }

        /// <summary>
        /// This is the same containment check as in testdataController: the base itself does not
        /// count as inside, and a path that cannot be resolved counts as outside.
        /// </summary>
        private static bool IsInsideFolder(string path, string baseFolder)
        {
            try
            {
                string basefull = Path.GetFullPath(baseFolder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
                string full = Path.GetFullPath(path).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
                return full.StartsWith(basefull, StringComparison.OrdinalIgnoreCase);
            }
            catch (Exception)
            {
                return false;
            }
        }

    }
}
