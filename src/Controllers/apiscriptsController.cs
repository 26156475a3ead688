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
    public class apiscriptsController: ApiController
    {


        public static string apidirpath = WebConfigurationManager.AppSettings["RectjsDir"] + "API\\";
        public HttpResponseMessage Get()
        {
            GenericClass Gc = new GenericClass();
            JObject Parentlist = new JObject();
            string templatedirpath = apidirpath + "APIScripts\\";
            try
            {
                Parentlist = Gc.GetComponentNamewhichNotStartedwithGlobal(templatedirpath);
            }
            catch (Exception ex)
            {

            }

            return Request.CreateResponse(HttpStatusCode.OK, Parentlist, "application/json");
        }
        public HttpResponseMessage Get(string Name)
        {
            GenericClass Gc = new GenericClass();
            JObject Parentlist = new JObject();
            string templatedirpath = apidirpath + "APIScripts\\";
            try
            {
                // Searches every component for a script with this name.
                Parentlist = Gc.CheckfileExistanceBasedonPartialName(templatedirpath, "*@" + Name + ".json");
            }
            catch (Exception ex)
            {

            }

            return Request.CreateResponse(HttpStatusCode.OK, Parentlist, "application/json");
        }

        /// <summary>
        /// The whole normalised body is saved, and its APIComponent value chooses the component. A
        /// missing APIComponent or relativeURL throws into the catch and produces success=false.
        /// name and APIComponent are trimmed before the path check. An existing script with the
        /// same component and name is replaced.
        /// </summary>
        public HttpResponseMessage Post(string name, [FromBody] JObject testDataContent)
        {
            GenericClass Gc = new GenericClass();
            JObject result = new JObject();
            JObject Scriptlist = new JObject();
            string apipath = apidirpath + "APIScripts\\";
            try
            {
                string bodytext = testDataContent.ToString();
                bodytext = bodytext.Substring(GenericClass.BodyCutStart, bodytext.Length - GenericClass.BodyCutLength);
                bodytext = Gc.ConvertJsoninactualFormat(bodytext);
                JObject testDataContentj = JObject.Parse(bodytext);

                string url = testDataContentj["relativeURL"].ToString();
                JObject Body = new JObject();
                try
                {
                    Body = JObject.Parse(testDataContentj["Body"].ToString());
                }
                catch (Exception ex)
                {

                }
                string compName = testDataContentj["APIComponent"].ToString().Trim();
                string finallfilename = compName + "@" + name.Trim() + ".json";
                if (!IsFileInFolder(apipath, apipath + finallfilename))
                {
                    throw new ArgumentException("Invalid API component or script name.");
                }
                if (!File.Exists(apipath + finallfilename))
                {
                    File.Create(apipath + finallfilename).Close();
                }
                string fileContent = JsonConvert.SerializeObject(testDataContentj, Formatting.Indented);
                File.WriteAllText(apipath + finallfilename, fileContent);
                result["output"] = "API script " + name + " is successfully created.";
                result["success"] = true;
                return Request.CreateResponse(HttpStatusCode.OK, result, "application/json");
            }
            catch (Exception ex)
            {
                result["success"] = false;
                result["output"] = "Unable to create API script because of " + ex.Message;
                return Request.CreateResponse(HttpStatusCode.OK, result, "application/json");
            }
        }

        /// <summary>
        /// Accepts only paths whose resolved parent is exactly folder, compared case-insensitively.
        /// An error while resolving the path counts as outside the folder.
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
