using AutomationStudioAPI.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RestSharp;
using System;
using System.Data.OleDb;
using System.Dynamic;
using System.IO;
using System.Net;
using System.Net.Http;

using System.Web;
using System.Web.Configuration;
using System.Web.Http;

namespace AutomationStudioAPI.Controllers
{
    public class UpdateapiscriptsController: ApiController
    {


        /// <summary>
        /// This is read once, when the class is first used. The setting is concatenated as is, so
        /// it must end with a path separator for "API\" to land inside that folder.
        /// </summary>
        public static string apidirpath = WebConfigurationManager.AppSettings["RectjsDir"] + "API\\";
        /// <summary>
        /// An id of 0 renames a script, 1 renames a component and 2 moves a script; any other value
        /// returns a failure result. Any exception inside the try becomes success=false carrying
        /// the exception message. That includes a missing JSON property (null.ToString()) and a
        /// failed path check.
        /// </summary>
        public HttpResponseMessage Post(int id, [FromBody] JObject testDataContent)
        {
            GenericClass Gc = new GenericClass();

            JObject results = new JObject();

            string apipath = apidirpath + "APIScripts\\";
            string finallfilename = "";
            string newfilename = "";
            try
            {
                string Param = testDataContent.ToString();
                // The serialized body is cut to a fixed slice set by GenericClass constants, then
                // normalised and parsed again. The other POST actions apply the same three steps,
                // so the client must send the payload in the shape they expect.
                Param = Param.Substring(GenericClass.BodyCutStart, Param.Length - GenericClass.BodyCutLength);
                Param = Gc.ConvertJsoninactualFormat(Param);
                JObject Param_json = JObject.Parse(Param);
                JObject Scriptlist = new JObject();
                switch (id)
                {
                    case (0): //update API Script
                        {
                            string scriptType = Param_json["scriptType"].ToString();
                            string APIName = Param_json["APIName"].ToString();
                            string NewAPIName = Param_json["NewAPIName"].ToString();
                            // Matches every component that holds this script name. The result is
                            // read as an object keyed "1", "2", ..., whose values are file names
                            // without ".json"; the extension is appended below.
                            Scriptlist = Gc.GetFullFileNameBaseonPrefixandExtension(apipath, "*@" + APIName + ".json");
                            if (Scriptlist.Count > 0)
                            {
                                // The new name is refused if any component already has a script
                                // with it, not only the same component.
                                JObject Previousfilelist = Gc.GetFullFileNameBaseonPrefixandExtension(apipath, "*@" + NewAPIName + ".json");
                                if (Previousfilelist.Count == 0)
                                {
                                    string oldfilename = Scriptlist["1"].ToString() + ".json";
                                    finallfilename = scriptType.Trim() + "@" + NewAPIName + ".json";
                                    // Both names are built from request values. Any path whose
                                    // resolved parent folder is not exactly APIScripts, for
                                    // example one containing "..", is rejected before the move.
                                    if (!IsFileInFolder(apipath, apipath + oldfilename) || !IsFileInFolder(apipath, apipath + finallfilename))
                                    {
                                        throw new ArgumentException("Invalid API component or script name.");
                                    }
                                    File.Move(apipath + oldfilename, apipath + finallfilename);


                                    results["success"] = true;
                                    results["servermessage"] = "API Name is successfully Updated.";
                                    return Request.CreateResponse(HttpStatusCode.OK, results, "application/json");
                                }
                                else
                                {
                                    results["success"] = false;
                                    results["servermessage"] = "New API Script Name" + NewAPIName + " is already taken.";
                                    return Request.CreateResponse(HttpStatusCode.OK, results, "application/json");
                                }

                            }
                            else
                            {
                                results["success"] = false;
                                results["servermessage"] = "API Scripts " + APIName + " does not exist on server.";
                                return Request.CreateResponse(HttpStatusCode.OK, results, "application/json");
                            }
                        }
                    case (1): //Update component
                        {
                            string componentName = Param_json["APIComponentName"].ToString();
                            string NewcomponentName = Param_json["NewAPIComponentName"].ToString();
                            // The prefix pattern "componentName@*" collects every file of the
                            // component. The next check refuses the rename if the new component
                            // already owns any file.
                            Scriptlist = Gc.GetFullFileNameBaseonPrefixandExtension(apipath, componentName + "@*");
                            if (Scriptlist.Count > 0)
                            {
                                JObject newScriptlist = Gc.GetFullFileNameBaseonPrefixandExtension(apipath, NewcomponentName + "@*");
                                if (newScriptlist.Count == 0)
                                {
                                    finallfilename = "";
                                    try
                                    {
                                        for (int l = 1; l <= Scriptlist.Count; l++)
                                        {
                                            string oldfilename = Scriptlist[l.ToString()].ToString() + ".json";

                                            finallfilename = NewcomponentName.Trim() + "@" + oldfilename.Split('@')[1];
                                            if (!IsFileInFolder(apipath, apipath + oldfilename) || !IsFileInFolder(apipath, apipath + finallfilename))
                                            {
                                                throw new ArgumentException("Invalid API component name.");
                                            }
                                            File.Move(apipath + oldfilename, apipath + finallfilename);
                                        }
                                        results["success"] = true;
                                        results["servermessage"] = "API Component Name is successfully Updated.";
                                        return Request.CreateResponse(HttpStatusCode.OK, results, "application/json");
                                    }
                                    catch (Exception ex)
                                    {
                                        results["success"] = false;
                                        results["servermessage"] = "Unable to Update Component Name for all scripts because of " + ex.Message;
                                        return Request.CreateResponse(HttpStatusCode.OK, results, "application/json");
                                    }
                                }
                                else
                                {
                                    results["success"] = false;
                                    results["servermessage"] = "New API Component Name " + NewcomponentName + " is already taken.";
                                    return Request.CreateResponse(HttpStatusCode.OK, results, "application/json");
                                }

                            }
                            else
                            {
                                results["success"] = false;
                                results["servermessage"] = "API Component " + componentName + " does not exist on server.";
                                return Request.CreateResponse(HttpStatusCode.OK, results, "application/json");
                            }
                        }
                    case (2): //Update Script
                        // Unlike cases 0 and 1, there is no pattern lookup or trimming here, so
                        // the exact component and script names must be given.
                        string ScriptCompName = Param_json["APIComponentName"].ToString();
                        string ScriptName = Param_json["APIName"].ToString();
                        string ScriptCompName_new = Param_json["NewAPIComponentName"].ToString();
                        finallfilename = ScriptCompName + "@" + ScriptName + ".json";
                        newfilename = ScriptCompName_new + "@" + ScriptName + ".json";
                        if (!IsFileInFolder(apipath, apipath + finallfilename) || !IsFileInFolder(apipath, apipath + newfilename))
                        {
                            throw new ArgumentException("Invalid API component or script name.");
                        }
                        // The source must exist and the target must not, so a script already in
                        // the new component is never overwritten.
                        bool Sceencheck = File.Exists(apipath + finallfilename);
                        if (Sceencheck)
                        {
                            bool newfileexists = File.Exists(apipath + newfilename);
                            if (!newfileexists)
                            {
                                File.Move(apipath + finallfilename, apipath + newfilename);
                                results["success"] = true;
                                results["servermessage"] = "API script component is successfully updated.";
                                return Request.CreateResponse(HttpStatusCode.OK, results, "application/json");
                            }
                            else
                            {

                                results["success"] = false;
                                results["servermessage"] = "API Script " + ScriptName + " is already belongs to in new Component.";
                                return Request.CreateResponse(HttpStatusCode.OK, results, "application/json");
                            }
                        }
                        else
                        {
                            results["success"] = false;
                            results["servermessage"] = "API Scripts " + ScriptName + " does not exist on server.";
                            return Request.CreateResponse(HttpStatusCode.OK, results, "application/json");
                        }
                    default:
                        // This branch writes its message under "output", not "servermessage" as
                        // the other branches do.
                        results["success"] = false;
                        results["output"] = "Unable to Update because of ";
                        return Request.CreateResponse(HttpStatusCode.OK, results, "application/json");
                }
            }
            catch (Exception ex)
            {
                results["success"] = false;
                results["servermessage"] = "Unable to Perform Update opeartion because of " + ex.Message;
                return Request.CreateResponse(HttpStatusCode.OK, results, "application/json");
            }
        }
        /// <summary>
        /// Lists components by passing the "*@*.json" pattern to the helper. Any exception is
        /// swallowed and the empty object is returned, so an error looks the same as an empty list.
        /// </summary>
        public HttpResponseMessage Get()
        {
            GenericClass Gc = new GenericClass();
            JObject Parentlist = new JObject();
            string templatedirpath = apidirpath + "APIScripts\\";
            try
            {
                Parentlist = Gc.GetAllComponent(templatedirpath, "*@*.json");
            }
            catch (Exception ex)
            {

            }

            return Request.CreateResponse(HttpStatusCode.OK, Parentlist, "application/json");
        }
        public HttpResponseMessage Get(string componentname)
        {
            GenericClass Gc = new GenericClass();
            JObject Parentlist = new JObject();
            string Scriptpath = apidirpath + "APIScripts\\";
            try
            {
                // componentname goes into the pattern "componentname@*.json" exactly as given.
                // Errors again yield an empty object.
                Parentlist = Gc.GetAllAPIScript(Scriptpath, componentname + "@*.json");
            }
            catch (Exception ex)
            {

            }

            return Request.CreateResponse(HttpStatusCode.OK, Parentlist, "application/json");
        }
        public HttpResponseMessage Get(string componentname, string apiname)
        {
            GenericClass Gc = new GenericClass();
            JObject Parentlist = new JObject();
            string apipath = apidirpath + "APIScripts\\";
            // Both names are trimmed before the path is built. A path outside APIScripts or a
            // missing file returns an empty JSON object with status 200. A file that is not valid
            // JSON makes JObject.Parse throw out of the action.
            string path = apipath + componentname.Trim() + "@" + apiname.Trim() + ".json";
            if (IsFileInFolder(apipath, path) && File.Exists(path))
            {
                Parentlist = JObject.Parse(File.ReadAllText(path));
                return Request.CreateResponse(HttpStatusCode.OK, Parentlist, "application/json");
            }
            return Request.CreateResponse(HttpStatusCode.OK, Parentlist, "application/json");
        }

        /// <summary>
        /// Returns true only when the fully resolved parent directory of filePath equals folder,
        /// compared case-insensitively, so files in nested subfolders also fail. Example: folder
        /// "D:\R\API\APIScripts\" and file "D:\R\API\APIScripts\..\x.json" give parent "D:\R\API",
        /// which differs, so the result is false. A malformed path that makes GetFullPath throw
        /// also returns false.
        /// </summary>
        private static bool IsFileInFolder(string folder, string filePath)
        {
            try
            {
                string root = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
                string parent = Path.GetDirectoryName(Path.GetFullPath(filePath));
                return string.Equals(parent, root, StringComparison.OrdinalIgnoreCase);
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
