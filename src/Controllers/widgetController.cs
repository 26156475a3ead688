/*
 * Builds two dashboard summaries from the WEB folder tree: how many subfolders each module has,
 * and the objective and parameter of every custom function. Both read the file system on each call
 * and skip entries that fail individually. They return HTTP 200 with whatever was gathered, which
 * may be an empty object or array.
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
using System.Web;
using System.Web.Http;
using System.Web.Configuration;


namespace AutomationStudioAPI.Controllers
{
    public class widgetController : ApiController
    {
        public static string dirpath = WebConfigurationManager.AppSettings["RectjsDir"] + "WEB\\";

        /// <summary>
        /// Maps each module folder name to the count of its subfolders, for example {"Login": 3}.
        /// </summary>
        public HttpResponseMessage Get()
        {
            JObject resultarray = new JObject();
            List<string> lstTestSuitefilename = new List<string>();
            Dictionary<string, string> dictTestSuitefilename = new Dictionary<string, string>();
            try
            {
                string strModuleDirPath = dirpath + @"Modules";
                AutomationStudio automationstudio = new AutomationStudio();
                dictTestSuitefilename = automationstudio.GetAllFolderName(strModuleDirPath);

                if (dictTestSuitefilename.Count > 0)
                {
                    int intcount = dictTestSuitefilename.Count;
                    // Assumes GetAllFolderName keys its results "Module1" through "ModuleN" with
                    // no gaps. A missing key throws KeyNotFoundException, which the inner catch
                    // swallows, so that module is left out and the loop goes on.
                    for (int i = 1; i <= intcount; i++)
                    {
                        try
                        {
                            string suitename = dictTestSuitefilename["Module" + i.ToString()];
                            Dictionary<string, string> dictTestCasefilename = new Dictionary<string, string>();
                            string currentTestSuitefolderpath = dirpath + @"Modules\" + suitename;
                            // GetDirectories without a search option counts only direct children,
                            // not nested folders.
                            int dircount = Directory.GetDirectories(currentTestSuitefolderpath).Length;

                            resultarray[suitename] = dircount;
                        }
                        catch (Exception) { }
                    }
                }
                else
                {
                    return Request.CreateResponse(HttpStatusCode.OK, resultarray, JsonMediaTypeFormatter.DefaultMediaType);
                }
            }
            catch (Exception) {
            }
            return Request.CreateResponse(HttpStatusCode.OK, resultarray, JsonMediaTypeFormatter.DefaultMediaType);
        }
        /// <summary>
        /// For id 0, lists every CustomFunction\*.json file as FunctionName (the file name without
        /// extension), Objective and Parameter; any other id returns an empty array.
        /// </summary>
        public HttpResponseMessage Get(int id)
        {
            JArray result = new JArray();
            if (id == 0)
            {
                try
                {
                    string customactionfilepath = dirpath + "CustomFunction";
                    string[] filesnames = Directory.GetFiles(customactionfilepath, "*.json");
                    if (filesnames.Length == 0)
                    {
                        return Request.CreateResponse(HttpStatusCode.OK, result, JsonMediaTypeFormatter.DefaultMediaType);
                    }
                    for (int i = 0; i < filesnames.Length; i++)
                    {
                        // A file that is unreadable, is not valid JSON, or lacks Objective or
                        // Parameter throws before Add, so it is skipped and the rest of the list
                        // is still returned.
                        try
                        {
                            JObject json = new JObject();
                            string filename = Path.GetFileNameWithoutExtension(filesnames[i]);

                            string original = File.ReadAllText(filesnames[i]);
                            JObject newjson = JObject.Parse(original);
                            json["FunctionName"] = filename;
                            json["Objective"] = newjson["Objective"].ToString();
                            json["Parameter"] = newjson["Parameter"].ToString();
                            result.Add(json);
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
                catch (Exception) { }
            }

            return Request.CreateResponse(HttpStatusCode.OK, result, JsonMediaTypeFormatter.DefaultMediaType);
        }

    }
}
