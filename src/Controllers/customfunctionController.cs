/*
 * Serves the custom-function files and the object-repository file under the WEB folder, and
 * deletes test-script folders. It also lists reflected method names of KeyWordClass and Utility,
 * and adds locator entries to OR\OR.json. Every path built from a request value is checked with
 * IsWithinFolder before a file is read, written or deleted, and a failed check is reported as not
 * found or not created. Results come back with HTTP 200 and a success flag, or, for the listing
 * endpoints, as an empty or partly filled object.
 */
using AutomationStudioAPI.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Reflection;
using System.Web;
using System.Web.Http;
using System.Web.Configuration;

namespace AutomationStudioAPI.Controllers
{
    public class customfunctionController : ApiController
    {
        /// <summary>
        /// Same root setting as the other controllers, used as given and joined with WEB\.
        /// </summary>
        public static string dirpath = WebConfigurationManager.AppSettings["RectjsDir"] + "WEB\\";

        /// <summary>
        /// Decides whether path resolves to somewhere strictly below folder. GetFullPath collapses
        /// ".." segments before comparing, and the folder gets exactly one trailing separator, so a
        /// sibling such as CustomFunctionOld does not count as inside CustomFunction. Case is
        /// ignored. For example, C:\R\WEB\CustomFunction\..\OR\OR.json resolves to
        /// C:\R\WEB\OR\OR.json and returns false. The folder itself also returns false, because the
        /// trimmed path lacks the trailing separator. Paths GetFullPath rejects return false.
        /// </summary>
        private static bool IsWithinFolder(string path, string folder)
        {
            try
            {
                string fullFolder = Path.GetFullPath(folder).TrimEnd('\\', '/') + Path.DirectorySeparatorChar;
                string fullPath = Path.GetFullPath(path).TrimEnd('\\', '/');
                return fullPath.StartsWith(fullFolder, StringComparison.OrdinalIgnoreCase);
            }
            catch (Exception)
            {
                return false;
            }
        }

        public HttpResponseMessage Get()
        {
            JObject objCustomActionList = new JObject();

            // Any error, such as a missing folder, is swallowed, so the client gets an empty or
            // partly filled object instead of an error.
            try
            {
                GenericClass genericClassObj = new GenericClass();
                string customactionfilepath = dirpath + @"CustomFunction\";
                List<string> lstcustomactionfiles = genericClassObj.GetAllFileNameFromFolderByOrder(customactionfilepath);
                for (int i = 0; i < lstcustomactionfiles.Count; i++)
                {
                    // Replace removes every ".json" in the name, not only the extension, and
                    // identical results collapse into one key of the returned object.
                    string name = lstcustomactionfiles[i].Replace(".json", "");
                    objCustomActionList[name] = name;
                }
            }
            catch (Exception) { }
            return Request.CreateResponse(HttpStatusCode.OK, objCustomActionList, JsonMediaTypeFormatter.DefaultMediaType);
        }
        /// <summary>
        /// Returns the names of public instance methods declared on KeyWordClass itself, excluding
        /// inherited ones, each mapped to itself; overloads share a single key.
        /// </summary>
        public HttpResponseMessage Get(string actionname)
        {
            AutomationStudio automationstudioObj = new AutomationStudio();
            JObject objActionList = new JObject();
            try
            {
                Type type = typeof(KeyWordClass);
                foreach (MethodInfo method in type.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public))
                {
                    string name = method.Name.ToString();
                    objActionList[name] = name;
                }
            }
            catch (Exception) { }
            return Request.CreateResponse(HttpStatusCode.OK, objActionList, JsonMediaTypeFormatter.DefaultMediaType);
        }
        /// <summary>
        /// Returns Utility's own public instance methods written as call signatures. They are keyed
        /// by 1-based position in the array GetMethods returns, so the numbering follows reflection
        /// order rather than any sort.
        /// </summary>
        public HttpResponseMessage Get(int utilityid)
        {
            AutomationStudio automationstudioObj = new AutomationStudio();
            JObject objActionList = new JObject();
            try
            {
                Type type = typeof(Utility);
                MethodInfo[] lstmethod = type.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public);
                for (int i = 0; i < lstmethod.Length; i++)
                {
                    MethodInfo method = lstmethod[i];
                    string name = method.Name.ToString();
                    int paramlength = method.GetParameters().Length;
                    string arguments = "";
                    for (int j = 0; j < paramlength; j++)
                    {
                        arguments = arguments + "," + method.GetParameters()[j].Name;
                    }
                    // The loop leaves a leading comma that is removed here: for Add(x, y) it
                    // builds ",x,y", trimmed to "x,y", giving "Add(x,y)". A method with no
                    // parameters yields "Name()".
                    if (arguments.StartsWith(","))
                    {
                        arguments = arguments.Substring(1);
                    }
                    string function = name + "(" + arguments + ")";
                    objActionList[(i + 1).ToString()] = function;
                }
            }
            catch (Exception)
            {
            }
            return Request.CreateResponse(HttpStatusCode.OK, objActionList, JsonMediaTypeFormatter.DefaultMediaType);
        }

        /// <summary>
        /// Reads (id 1) or deletes (id 2) the file named by the trimmed customfunctionName plus
        /// ".json" in CustomFunction; any other id returns an empty object.
        /// </summary>
        public HttpResponseMessage Get(string customfunctionName, int id)
        {
            JObject data = new JObject();
            string customfunctionspath = dirpath + @"CustomFunction\" + customfunctionName.Trim()+".json";
            if (id == 1)
            {
                JObject json = new JObject();
                try
                {
                    GenericClass genericclasobj = new GenericClass();
                    // A name resolving outside CustomFunction, such as "..\OR\OR", gets an empty
                    // object rather than an error message.
                    if (!IsWithinFolder(customfunctionspath, dirpath + @"CustomFunction\"))
                    {
                        return Request.CreateResponse(HttpStatusCode.OK, json, JsonMediaTypeFormatter.DefaultMediaType);
                    }
                    string original = File.ReadAllText(customfunctionspath);
                    json = JObject.Parse(original);
                    return Request.CreateResponse(HttpStatusCode.OK, json, JsonMediaTypeFormatter.DefaultMediaType);
                }
                catch (Exception e)
                {
                    // A missing file or invalid JSON lands here, and the exception text is sent in
                    // servermessage.
                    data["success"] = false;
                    data["servermessage"] = "Unable to read Custom function '" + customfunctionName.Trim() + "' because of " + e.Message;
                }
                return Request.CreateResponse(HttpStatusCode.OK, data, JsonMediaTypeFormatter.DefaultMediaType);
            }
            else if (id == 2)
            {
                // Deletion needs both the containment check and an existing file; if either fails,
                // the response says the function does not exist.
                if (IsWithinFolder(customfunctionspath, dirpath + @"CustomFunction\") && File.Exists(customfunctionspath))
                {
                    try
                    {
                        File.Delete(customfunctionspath);
                        data["success"] = true;
                        data["servermessage"] = "Custom function '" + customfunctionName.Trim() + "' is successfully deleted.";
                    }
                    catch (Exception e)
                    {
                        data["success"] = false;
                        data["servermessage"] = "Unable to delete Custom function '" + customfunctionName.Trim() + "' because of "+e.Message;
                    }
                }
                else
                {
                    data["success"] = false;
                    data["servermessage"] = "Custom function '" + customfunctionName.Trim() + "' does not exist on Server.";
                }
                return Request.CreateResponse(HttpStatusCode.OK, data, JsonMediaTypeFormatter.DefaultMediaType);
            }
            return Request.CreateResponse(HttpStatusCode.OK, data, JsonMediaTypeFormatter.DefaultMediaType);
        }
        /// <summary>
        /// Deletes the folder Modules\module\testid through GenericClass.DeleteFolder, whose bool
        /// result decides the message.
        /// </summary>
        public HttpResponseMessage Get(string module, string testid)
        {
            JObject data = new JObject();
            string testfileFolder = dirpath + @"Modules\"+module+"\\" + testid;
            // Both the containment check against Modules\ and the folder's existence must hold;
            // otherwise the response says the scripts do not exist.
            if (IsWithinFolder(testfileFolder, dirpath + @"Modules\") && Directory.Exists(testfileFolder))
            {
                GenericClass genericclasobj = new GenericClass();
                bool isdeleted = genericclasobj.DeleteFolder(testfileFolder);
                if (isdeleted)
                {
                    data["success"] = true;
                    data["servermessage"] = "Test Scripts '" + testid + "' is successfully deleted from Server.";
                }
                else
                {
                    data["success"] = false;
                    data["servermessage"] = "Unable to delete Test Scripts '" + testid + "' from Server.";
                }
            }
            else
            {
                data["success"] = false;
                data["servermessage"] = "Test Scripts '" + testid + "' does not exist on Server.";
            }
            return Request.CreateResponse(HttpStatusCode.OK, data, JsonMediaTypeFormatter.DefaultMediaType);
        }
        /// <summary>
        /// Creates or updates a custom-function file after removing every space from the name. For
        /// example, "Login Flow" is stored as LoginFlow.json, and the body must carry its steps
        /// under the key "LoginFlow". Only Objective, Parameter and that key are replaced, so other
        /// properties of an existing file survive.
        /// </summary>
        public HttpResponseMessage Post(string customfunction, [FromBody] JObject json)
        {
            customfunction = customfunction.Replace(" ", "");
            JObject data = new JObject();
            GenericClass genericclasobj = new GenericClass();
            JObject jsonvariable = new JObject();
            JArray arrJsonVariables = new JArray();
            string customfunctionpath = dirpath + @"CustomFunction\" + customfunction.Trim() + ".json";

            if (!IsWithinFolder(customfunctionpath, dirpath + @"CustomFunction\"))
            {
                data["success"] = false;
                data["servermessage"] = "Unable to create Custom function on server.";
                return Request.CreateResponse(HttpStatusCode.OK, data, JsonMediaTypeFormatter.DefaultMediaType);
            }

            if (File.Exists(customfunctionpath) && new FileInfo(customfunctionpath).Length > 0)
            {
                jsonvariable = JObject.Parse(File.ReadAllText(customfunctionpath));
            }
            else
            {
                try
                {
                    // For a missing or empty file, an empty file is created and the merge starts
                    // from this skeleton: blank Objective and Parameter and an empty step array
                    // under the function name.
                    jsonvariable["Objective"] = "";
                    jsonvariable["Parameter"] = "";
                    jsonvariable[customfunction] = arrJsonVariables;
                    StreamWriter sw = File.CreateText(customfunctionpath);
                    sw.Close();
                    jsonvariable = JObject.Parse(File.ReadAllText(customfunctionpath));
                }
                catch (Exception) {
                    data.Add("success", false.ToString());
                    data.Add("servermessage", "Unable to create Custom function on server.");
                }
            }

            try
            {
                //Parameterized test data.
                string scenarioData = json.ToString();
                if (scenarioData.Contains("\\"))
                {
                    scenarioData = GenericClass.PostedText(scenarioData);
                }
                // After the PostedText and ConvertJsoninactualFormat passes, the text is wrapped
                // in brackets and parsed as an array, and only its first element is used.
                scenarioData = genericclasobj.ConvertJsoninactualFormat(scenarioData);
                scenarioData = "[" + scenarioData + "]";

                JArray inputJsonData = new JArray();
                try
                {
                    inputJsonData = JArray.Parse(scenarioData);
                    JObject jo = JObject.Parse(inputJsonData[0].ToString());
                    // Objective and Parameter must be present: a missing one makes ToString throw,
                    // and the error response returns before the file is written. A missing step
                    // key is stored as JSON null.
                    jsonvariable["Objective"] = jo["Objective"].ToString();
                    jsonvariable["Parameter"] = jo["Parameter"].ToString();
                    jsonvariable[customfunction] = jo[customfunction];
                }
                catch (Exception e)
                {
                    data["success"] = false;
                    data["servermessage"] = "Unable to update test script file on server. "+e.Message;
                    return Request.CreateResponse(HttpStatusCode.OK, data, JsonMediaTypeFormatter.DefaultMediaType);
                }
           
                var output = JsonConvert.SerializeObject(jsonvariable, Formatting.Indented);
                File.WriteAllText(customfunctionpath, output);

                data["success"] = true;
                data["servermessage"] = "Custom function is successfully created/Updated";
                return Request.CreateResponse(HttpStatusCode.OK, data, JsonMediaTypeFormatter.DefaultMediaType);
            }
            catch (Exception e)
            {
                data["success"] = false;
                data["servermessage"] = "Unable to update test script file on server-"+e.Message;
            }
            return Request.CreateResponse(HttpStatusCode.OK, data, JsonMediaTypeFormatter.DefaultMediaType);
        }
        /// <summary>
        /// Adds locator property names to OR\OR.json. After the same PostedText and
        /// ConvertJsoninactualFormat passes, the body must be an object keyed "1", "2" and so on up
        /// to its property count. Each entry holds a locator and a locatorproperty.
        /// </summary>
        public HttpResponseMessage Post([FromBody] JObject json)
        {
            JObject data = new JObject();
           
            GenericClass genericclasobj = new GenericClass();
            try
            {
                //Parameterized test data.
                string scenarioData = json.ToString();
                if (scenarioData.Contains("\\"))
                {
                    scenarioData = GenericClass.PostedText(scenarioData);
                }
                scenarioData = genericclasobj.ConvertJsoninactualFormat(scenarioData);
                scenarioData = "[" + scenarioData + "]";

                string filepath = dirpath + @"OR\OR.json";

                JArray arrJsonvariables = new JArray();
                JObject jsonobjTestData = new JObject();
                try
                {
                    arrJsonvariables = JArray.Parse(scenarioData);
                    jsonobjTestData = JObject.Parse(arrJsonvariables[0].ToString());
                }
                catch (Exception) {
                    data["success"] = false;
                    data["servermessage"] = "Unable to Save Locator property in OR file.";
                    return Request.CreateResponse(HttpStatusCode.OK, data, JsonMediaTypeFormatter.DefaultMediaType);
                }

                string original = File.ReadAllText(filepath);
                // OR.json must be an array whose first element holds one object per locator type,
                // and every entry is applied to that element only.
                JArray jsonvariable = JArray.Parse(original);

                //Updated variables in json file.
                for (int i = 0; i < jsonobjTestData.Count; i++)
                {
                    // Keys are looked up by position, so with three entries they must be exactly
                    // "1", "2" and "3". A gap or a missing field throws, the catch reports
                    // failure, and the file stays unchanged because the write comes after the
                    // loop.
                    string locator = jsonobjTestData[(i + 1).ToString()]["locator"].ToString();
                    string locatorproperty = jsonobjTestData[(i + 1).ToString()]["locatorproperty"].ToString();

                    // The locator type is matched after trimming and lowercasing, so " XPath "
                    // selects the XPath section, and an unrecognised type is skipped. A match adds
                    // locatorproperty to that section with an empty string, or blanks an existing
                    // entry of that name: {"locator":"id","locatorproperty":"loginBtn"} sets
                    // Id.loginBtn to "". A missing section throws and fails the whole batch.
                    switch (locator.Trim().ToLower()){
                        case "id":
                            jsonvariable[0]["Id"][locatorproperty] = "";
                            break;
                        case "name":
                            jsonvariable[0]["Name"][locatorproperty] = "";
                            break;
                        case "classname":
                            jsonvariable[0]["ClassName"][locatorproperty] = "";
                            break;
                        case "xpath":
                            jsonvariable[0]["XPath"][locatorproperty] = "";
                            break;
                        case "linktext":
                            jsonvariable[0]["LinkText"][locatorproperty] = "";
                            break;
                        case "partiallinktext":
                            jsonvariable[0]["PartialLinkText"][locatorproperty] = "";
                            break;
                        case "tagname":
                            jsonvariable[0]["TagName"][locatorproperty] = "";
                            break;
                        case "cssselector":
                            jsonvariable[0]["CssSelector"][locatorproperty] = "";
                            break;
                    }
                }

                var output = JsonConvert.SerializeObject(jsonvariable, Formatting.Indented);
                File.WriteAllText(filepath, output);

                data["success"] = true;
                data["servermessage"] = "OR File is successfully updated.";
                return Request.CreateResponse(HttpStatusCode.OK, data, JsonMediaTypeFormatter.DefaultMediaType);
            }
            catch (Exception)
            {
                data["success"] = false;
                data["servermessage"] = "Unable to Save Locator property in OR file.";
            }
            return Request.CreateResponse(HttpStatusCode.OK, data, JsonMediaTypeFormatter.DefaultMediaType);
        }
    }
}
