/*
 * Manages the module and test-case folders under WEB\Modules of the configured root over HTTP. The
 * GET actions list folder names through AutomationStudio.GetAllFolderName or report the script
 * file name inside one test-case folder. The POST actions rename a module folder, a test-case
 * folder, or the JSON script inside it. Every path built from request values is first checked with
 * IsInsideFolder against the Modules folder or the module folder, and a path that resolves outside
 * gets an empty or failure result. The POST actions answer with status 200 and a dictionary
 * holding "success" (True/False) and "servermessage".
 */
using System;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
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
    /// <summary>
    /// Web API controller; an action is chosen by HTTP verb and by which of moduleName, testid,
    /// ExistingModuleName and existingTestID the request supplies.
    /// </summary>
    public class TestCaseController : ApiController
    {
        /// <summary>
        /// Root of every path in this class: the RectjsDir app setting followed by WEB\, read once
        /// when the class is first used. Paths are built by plain concatenation, so the setting
        /// must end in a backslash for WEB to be a subfolder of it.
        /// </summary>
        public static string dirpath = System.Web.Configuration.WebConfigurationManager.AppSettings["RectjsDir"] + "WEB\\";
        /// <summary>
        /// With no moduleName the Modules folder itself is listed; otherwise the folder of that
        /// module is listed, e.g. "Login" lists ...\WEB\Modules\Login. An exception from the
        /// listing is swallowed and the empty dictionary is returned.
        /// </summary>
        public Dictionary<string, string> Get(string moduleName) 
        {
            Dictionary<string, string> output = new Dictionary<string, string>();
            try
            {
                string componentPath = "";
                if (moduleName == null)
                {
                    componentPath = dirpath + "Modules";
                }
                else
                {
                    componentPath = dirpath + "Modules\\" + moduleName;
                    // A name such as "..\TestData" resolves outside Modules and ends the call with
                    // an empty dictionary before anything is read.
                    if (!IsInsideFolder(componentPath, dirpath + "Modules"))
                    {
                        return output;
                    }
                }
                AutomationStudioAPI.Models.AutomationStudio automationObject = new AutomationStudioAPI.Models.AutomationStudio();
                output = automationObject.GetAllFolderName(componentPath);
            }
            catch (Exception ex)
            {
            }
            return output;
        }
        /// <summary>
        /// Returns {"TestCaseName": name} for one test-case folder, where name is the first file
        /// GetFiles returns there with ".json" removed. An empty folder makes Files[0] throw, and
        /// the empty dictionary is returned.
        /// </summary>
        public Dictionary<string, string> Get(string moduleName, string testid)
        {
            Dictionary<string, string> output = new Dictionary<string, string>();
            try
            {
                string testidpath = dirpath + "Modules\\" + moduleName + "\\" + testid;
                // Only the Modules root is checked, so moduleName and testid together must resolve
                // somewhere below it.
                if (!IsInsideFolder(testidpath, dirpath + "Modules"))
                {
                    return output;
                }
                AutomationStudioAPI.Models.AutomationStudio automationObject = new AutomationStudioAPI.Models.AutomationStudio();

                DirectoryInfo d = new DirectoryInfo(testidpath);
                FileInfo[] Files;
                Files = d.GetFiles();

                // Replace removes ".json" wherever it occurs in the name, e.g. "Login.json"
                // becomes "Login".
                output.Add("TestCaseName", Files[0].Name.Replace(".json",""));
            }
            catch (Exception ex)
            {
            }
            return output;
        }
        // POST api/<controller>
        public void Post([FromBody]string value)
        {
            
        }
        /// <summary>
        /// Returns the raw request body unchanged as a string, without parsing or model binding.
        /// </summary>
        [HttpPost]
        [Route("api/TestCase/PostRawBufferManual")]
        public async Task<String> PostRawBufferManual()
        {

            return await Request.Content.ReadAsStringAsync();
        }
        /// <summary>
        /// Renames a module folder to the body's "newModuleName", e.g. {"newModuleName":
        /// "Checkout"} moves ...\Modules\Cart to ...\Modules\Checkout. The body is parsed before
        /// the try block, so text that isn't valid JSON after PostedText raises out of the action
        /// instead of producing a "servermessage".
        /// </summary>
        public HttpResponseMessage Post(string ExistingModuleName, [FromBody]JObject json)
        {
            //trim the input
            string input = (json ?? new JObject()).ToString();
            // Only text containing a backslash goes through GenericClass.PostedText; any other
            // body is parsed exactly as serialized from the bound JObject.
            if (input.Contains("\\"))
            {
                input = GenericClass.PostedText(input);
            }
            //convert string to jobject
            JObject rss = JObject.Parse(input);
            Dictionary<string, string> output = new Dictionary<string, string>();
            try
            {
                string existingModuleNamePath = dirpath + "Modules\\" + ExistingModuleName;
                // The old folder must resolve under Modules and exist; failing either test is
                // reported as "does not exist".
                if (IsInsideFolder(existingModuleNamePath, dirpath + "Modules") && Directory.Exists(existingModuleNamePath))
                {
                    // A body without newModuleName makes the indexer return null, so ToString
                    // throws and the outer catch reports the body as incorrect.
                    string newModuleName = rss["newModuleName"].ToString();
                    string newModuleNamePath = dirpath +  "Modules\\" + newModuleName;
                    if (!IsInsideFolder(newModuleNamePath, dirpath + "Modules"))
                    {
                        output.Add("success", false.ToString());
                        output.Add("servermessage", "Body for post request is not correct.");
                    }
                    else if (Directory.Exists(newModuleNamePath))
                    {
                        // An existing target is refused with its own message, since Directory.Move
                        // would otherwise throw when the destination exists.
                        output.Add("success", false.ToString());
                        output.Add("servermessage", "New Component '" + newModuleName +"' is already exist.");
                    }
                    else
                    {
                        try
                        {
                            // Any failure of the move, such as a file inside the folder being
                            // open, is reported as a script in use.
                            Directory.Move(existingModuleNamePath, newModuleNamePath);
                            output.Add("success", true.ToString());
                            output.Add("servermessage", "Module Name " + ExistingModuleName + " is successfully updated with new name " + newModuleName +".");
                        }
                        catch(Exception ex)
                        { 
                            output.Add("success", false.ToString());
                            output.Add("servermessage", "Test script inside the Component '" + ExistingModuleName + "' is used.");
                        }
                        
                    }
                }
                else
                {
                    output.Add("success", false.ToString());
                    output.Add("servermessage", "Component '" + ExistingModuleName + "' does not exist.");
                }
            }
            catch (Exception ex)
            { 
                output.Add("success", false.ToString());
                output.Add("servermessage", "Body for post request is not correct.");
            }
            // Every reply of this action that reaches this point is delayed by 500 ms.
            Thread.Sleep(500);
            return Request.CreateResponse(HttpStatusCode.OK, output, "application/json");
        }
        /// <summary>
        /// Changes a test case's ID folder, its script file name, or both, from the body's
        /// "newTestID" and "newTestCaseName". The file renamed is the one GetLatestFilefromFolder
        /// picks. When the ID is unchanged only the file is renamed; otherwise the folder is moved
        /// first and the file renamed inside its new location.
        /// </summary>
        public HttpResponseMessage Post(string ExistingModuleName, string existingTestID, [FromBody]JObject json)
        {
            AutomationStudioAPI.Models.AutomationStudio automationObject = new AutomationStudioAPI.Models.AutomationStudio();
            //trim the input
            string input = (json ?? new JObject()).ToString();
            if (input.Contains("\\"))
            {
                input = GenericClass.PostedText(input);
            }
            //convert string to jobject
            JObject rss = JObject.Parse(input);
            Dictionary<string, string> output = new Dictionary<string, string>();
            try
            {
                string existingModuleNamePath = dirpath +  "Modules\\" + ExistingModuleName;

                if (!IsInsideFolder(existingModuleNamePath, dirpath + "Modules") || !Directory.Exists(existingModuleNamePath))
                {
                    output.Add("success", false.ToString());
                    output.Add("servermessage", "Component '" + ExistingModuleName + "' does not exist.");
                    return Request.CreateResponse(HttpStatusCode.OK, output, "application/json");
                }
                //Get Existing System ComponentPath Folder >> ExistingTestId Folder
                string existingTestIdpath = dirpath + "Modules\\" + ExistingModuleName + "\\" + existingTestID;
                // The test-case folder is checked against the module folder, so testid can't climb
                // out of its module.
                if (!IsInsideFolder(existingTestIdpath, existingModuleNamePath) || !Directory.Exists(existingTestIdpath))
                {
                    output.Add("success", false.ToString());
                    output.Add("servermessage", "Test case ID '" + existingTestID + "' does not exist under Component '" + ExistingModuleName + "'.");
                    return Request.CreateResponse(HttpStatusCode.OK, output, "application/json");
                }
                //Rename Json File inside Test Sceipt ID
                string newTestID = rss["newTestID"].ToString();
                string newTestCaseName = rss["newTestCaseName"].ToString();
                // Both new names are judged by where they resolve: the new ID folder must fall
                // under the module folder and the new file under the current test-case folder, so
                // a newTestCaseName of "..\x" is refused while "x" alone passes.
                if (!IsInsideFolder(existingModuleNamePath + "\\" + newTestID, existingModuleNamePath)
                    || !IsInsideFolder(existingTestIdpath + "\\" + newTestCaseName + ".json", existingTestIdpath))
                {
                    output.Add("success", false.ToString());
                    output.Add("servermessage", "Body for post request is not correct.");
                    return Request.CreateResponse(HttpStatusCode.OK, output, "application/json");
                }
                // IDs are compared trimmed and case-insensitively, so " TC01" against "tc01"
                // counts as the same ID and only the file name is considered.
                if (existingTestID.Trim().ToLower() == newTestID.Trim().ToLower())
                {
                    // The returned name carries its extension, which is why it is joined to the
                    // folder path as is and compared with ".json" removed.
                    string recentFileName = automationObject.GetLatestFilefromFolder(existingTestIdpath);
                    // Same comparison rule as for the ID: "Login" and " login " count as no
                    // change.
                    if (newTestCaseName.ToLower().Trim() == recentFileName.Replace(".json", "").Trim().ToLower())
                    {
                        output.Add("success", false.ToString());
                        output.Add("servermessage", "No Changes to Save.");
                        return Request.CreateResponse(HttpStatusCode.OK, output, "application/json");
                    }
                    else
                    {
                        try
                        {
                            // File.Move fails if another file already has the new name or the file
                            // is in use; either case returns the in-use message.
                            File.Move(existingTestIdpath + "\\" + recentFileName, existingTestIdpath + "\\" + newTestCaseName + ".json");
                            output.Add("success", true.ToString());
                            output.Add("servermessage", "Test Case Name is successfully updated.");
                        }
                        catch (Exception ex)
                        {
                            output.Add("success", false.ToString());
                            output.Add("servermessage", "Test Script ID is used in somewhere before any update please close.");
                            return Request.CreateResponse(HttpStatusCode.OK, output, "application/json");
                        }
                    }
                }
                else
                {
                    //if new name already exits returning false
                    string newTestIdpath = dirpath + "Modules\\" + ExistingModuleName + "\\" + newTestID;
                    // The raw, untrimmed newTestID names the target; an existing folder of that
                    // name stops the action before anything moves.
                    if (Directory.Exists(newTestIdpath))
                    { 
                        output.Add("success", false.ToString());
                        output.Add("servermessage", "New Test case ID '" + newTestID + "' is already exist.");
                        return Request.CreateResponse(HttpStatusCode.OK, output, "application/json");
                    }
                    try
                    {
                        // The folder is moved first and the latest file is then looked up in its
                        // new location.
                        Directory.Move(existingTestIdpath, newTestIdpath);
                        string recentFileName = automationObject.GetLatestFilefromFolder(newTestIdpath);
                        // If only the ID changed, the reply is sent here without touching the
                        // file.
                        if (newTestCaseName.ToLower().Trim() == recentFileName.Replace(".json", "").Trim().ToLower())
                        {
                            output.Add("success", true.ToString());
                            output.Add("servermessage", "Existing Test case Id '" + existingTestID + "' is successfully updated with new test id '" + newTestID + "'.");
                            return Request.CreateResponse(HttpStatusCode.OK, output, "application/json");
                        }
                        else
                        {
                            try
                            {
                                // If this rename fails, the folder keeps its new ID; the reply
                                // reports failure while the folder move stays in place.
                                File.Move(newTestIdpath + "\\" + recentFileName, newTestIdpath + "\\" + newTestCaseName + ".json");
                                output.Add("success", true.ToString());
                                output.Add("servermessage", "Test Script ID and Test case Name is successfully updated.");
                            }
                            catch (Exception ex)
                            {
                                output.Add("success", false.ToString());
                                output.Add("servermessage", "Test Script ID is used in somewhere before any update please close.");
                                return Request.CreateResponse(HttpStatusCode.OK, output, "application/json");
                            }

                        }
                    }
                    catch(Exception ex)
                    {
                        // Reached when Directory.Move or the file lookup throws; if the move
                        // itself failed, nothing has been renamed.
                        output.Add("success", false.ToString());
                        output.Add("servermessage", "Test script inside the Component '" + ExistingModuleName + "' is used.");
                        return Request.CreateResponse(HttpStatusCode.OK, output, "application/json");
                    }
                }

            }
            catch (Exception ex)
            {
                // Covers missing body properties, whose ToString throws on null, and path errors
                // raised from IsInsideFolder.
                output.Add("success", false.ToString());
                output.Add("servermessage", "Body for post request is not correct.");
            }
            return Request.CreateResponse(HttpStatusCode.OK, output, "application/json");
        }
        // DELETE api/<controller>/5
        public void Delete(int id)
        {
        }

        /// <summary>
        /// Resolves both paths with Path.GetFullPath, which collapses "." and ".." segments, and
        /// checks that the result starts with the base folder plus one separator, ignoring case.
        /// The added separator keeps siblings that share a prefix out: with base ...\Modules the
        /// path ...\ModulesOld\x is refused. The base itself without a trailing separator is
        /// refused, while base plus "\" is accepted. GetFullPath throws on an empty or malformed
        /// path.
        /// </summary>
        private static bool IsInsideFolder(string path, string baseFolder)
        {
            string root = Path.GetFullPath(baseFolder).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            return Path.GetFullPath(path).StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }
    }
}
