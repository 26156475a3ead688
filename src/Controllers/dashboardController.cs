/*
 * Read-only dashboard endpoints: per-module pass or fail tallies over recent HTML suite summary
 * reports, execution totals per report keyed by date and time, and the combined Configuration and
 * CommonTestData contents. Report folders are dirpath + Reports\TestSuiteSummaryfile\<env>\, and
 * IsInsideReportsFolder rejects any env that resolves outside that base before files are listed.
 * Reports come from AutomationStudio.GetAllFileNameFromFolderByOrder, and only the first
 * histortyCount entries are used. Errors in a single report are swallowed, so partial results come
 * back with HTTP 200.
 */
using AutomationStudioAPI.Models;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using HtmlAgilityPack;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Web;
using System.Web.Http;
using System.Web.Configuration;
namespace AutomationStudioAPI.Controllers
{
    public class dashboardController : ApiController
    {
        public static string dirpath = WebConfigurationManager.AppSettings["RectjsDir"] + @"WEB\";
        /// <summary>
        /// Returns a JObject that maps each module folder name to a count, starting at 0. id 0 adds
        /// that module's pass flag and id 1 its fail flag for each report; any other id leaves
        /// every count at 0. A report adds at most 1 per module, so if a module passes in two of
        /// three reports and fails in one, id 0 gives 2.
        /// </summary>
        public HttpResponseMessage Get(string env,int histortyCount,int id)
        {
            JObject moduleWiseResultCount = new  JObject();
            List<string> AllModuleName = new List<string>();
            Dictionary<string, string> keyValuePairs = new Dictionary<string, string>();

            try
            {
                string Modulepath = dirpath +@"Modules";
                string sumarybasepath = dirpath + @"Reports\TestSuiteSummaryfile\"+env+@"\";
                AutomationStudio automationStudio = new AutomationStudio();
                keyValuePairs = automationStudio.GetAllFolderName(Modulepath);
                if (keyValuePairs.Count > 0)
                {
                    // Reads keys Module1 through ModuleN, where N is the dictionary's count. A
                    // missing key throws to the outer catch, which returns the modules added so
                    // far, all still at 0.
                    for (int i = keyValuePairs.Count, j = 1; j <= i; j++)
                    {
                        AllModuleName.Add(keyValuePairs["Module" + j.ToString()]);
                        moduleWiseResultCount[keyValuePairs["Module" + j.ToString()]] = 0;
                    }
                }
                else
                {
                    return Request.CreateResponse(HttpStatusCode.OK, moduleWiseResultCount, "application/json");

                }
                // The env segment is checked only after the module list is built, so a rejected
                // env returns every module at 0.
                if (!IsInsideReportsFolder(sumarybasepath))
                {
                    return Request.CreateResponse(HttpStatusCode.OK, moduleWiseResultCount, "application/json");
                }
                List<string> AllSumarybasepath = automationStudio.GetAllFileNameFromFolderByOrder(sumarybasepath);
                // If histortyCount exceeds the number of reports, each extra index throws inside
                // the inner try and is skipped, so the loop simply ends with the totals found.
                for (int i = 0; i < histortyCount; i++)
                {
                        try
                        {
                            string FilePath = sumarybasepath + AllSumarybasepath[i];
                            for (int j = 0; j < AllModuleName.Count; j++)
                            {
                                List<int> ModulePassorFailCheck = GetModulePassorFailCheck(FilePath, AllModuleName[j]);
                                if(id==0)
                                {
                                    moduleWiseResultCount[AllModuleName[j]] = Convert.ToInt32(moduleWiseResultCount[AllModuleName[j]]) + ModulePassorFailCheck[0];
                                }
                                if(id==1)
                                {
                                    moduleWiseResultCount[AllModuleName[j]] = Convert.ToInt32(moduleWiseResultCount[AllModuleName[j]]) + ModulePassorFailCheck[1];
                                }

                            }
                        }
                        catch (Exception)
                        {

                        }
                }
                
            }
            catch (Exception)
            {
                
            }
            return Request.CreateResponse(HttpStatusCode.OK, moduleWiseResultCount, "application/json");
        }


        /// <summary>
        /// Both paths go through GetFullPath, so ".." segments in env are resolved before the
        /// prefix test; for example, env "..\..\x" lands above the base and gives false. Any
        /// exception, such as one from invalid path characters, also gives false.
        /// </summary>
        private static bool IsInsideReportsFolder(string path)
        {
            try
            {
                string fullBase = System.IO.Path.GetFullPath(dirpath + @"Reports\TestSuiteSummaryfile\");
                // The trailing separator stops a sibling folder such as "TestSuiteSummaryfileX"
                // from passing the prefix test.
                if (!fullBase.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString()))
                {
                    fullBase += System.IO.Path.DirectorySeparatorChar;
                }
                string fullPath = System.IO.Path.GetFullPath(path);
                return fullPath.StartsWith(fullBase, StringComparison.OrdinalIgnoreCase);
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Returns two flags, [pass, fail]: [1,0] when the module's rows hold some PASS cell and no
        /// FAIL cell, [0,1] when any FAIL cell exists, and [0,0] when neither exists. FAIL wins
        /// over PASS.
        /// </summary>
        public List<int> GetModulePassorFailCheck(string FilePath, string ModuleName)
        {
            List<int> PassorFailCheck = new List<int>();
            int FAIL=0;
            int PASS = 0;
            // This read sits outside the try blocks, so a missing or unreadable report throws to
            // the caller.
            string value = System.IO.File.ReadAllText(FilePath);
            HtmlAgilityPack.HtmlDocument d = new HtmlAgilityPack.HtmlDocument();
            d.LoadHtml(value);
            try
            {
                // The XPath goes from the cell whose text equals the module name up to its parent,
                // then finds FAIL cells beneath it. HtmlAgilityPack returns null when nothing
                // matches, so .Count throws and the catch leaves the count at 0.
                FAIL = d.DocumentNode.SelectNodes("//td[text()='" + ModuleName + "']/..//td[text()='FAIL']").Count;
            }
            catch (Exception)
            {

            }
            try
            {
                PASS = d.DocumentNode.SelectNodes("//td[text()='" + ModuleName + "']/..//td[text()='PASS']").Count;

            }
            catch (Exception)
            {

            }
            if (FAIL == 0 && PASS > 0)
            {
                PassorFailCheck.Add(1);
                PassorFailCheck.Add(0);
                return PassorFailCheck;
            }
            else if (FAIL > 0)
            {
                PassorFailCheck.Add(0);
                PassorFailCheck.Add(1);
                return PassorFailCheck;

            }
            else
            {
                PassorFailCheck.Add(0);
                PassorFailCheck.Add(0);
                return PassorFailCheck;
            }

        }

        /// <summary>
        /// Returns serverAddress, Configuration, CommonTestData and success. serverAddress is never
        /// filled here. If either read or parse fails, the defaults go back with empty strings and
        /// success false.
        /// </summary>
        public HttpResponseMessage Get()
        {
            JObject keyValueConfigurationandCommonTestDataTable = new JObject();
            keyValueConfigurationandCommonTestDataTable["serverAddress"] = "";
            keyValueConfigurationandCommonTestDataTable["Configuration"] = "";
            keyValueConfigurationandCommonTestDataTable["CommonTestData"] = "";



            keyValueConfigurationandCommonTestDataTable["success"] = false;
            string commonTestDataFilePath = dirpath + @"TestData\CommonTestData.json";
            string configurationFilePath = dirpath + @"TestData\Configuration.json";
            try
            {
                JObject Configuration = JObject.Parse(System.IO.File.ReadAllText(configurationFilePath));


                // CommonTestData.json must hold a JSON array; an object at the top level fails
                // JArray.Parse and the defaults are returned.
                JArray commonTestData = JArray.Parse(System.IO.File.ReadAllText(commonTestDataFilePath));

                keyValueConfigurationandCommonTestDataTable["Configuration"] = Configuration;
                keyValueConfigurationandCommonTestDataTable["CommonTestData"] = commonTestData;

            }
            catch (Exception)
            {
                return Request.CreateResponse(HttpStatusCode.OK, keyValueConfigurationandCommonTestDataTable, "application/json");
            }

            keyValueConfigurationandCommonTestDataTable["success"] = true;
            return Request.CreateResponse(HttpStatusCode.OK, keyValueConfigurationandCommonTestDataTable, "application/json");

        }
        /// <summary>
        /// For each of the first histortyCount reports, builds a key from the file name and stores
        /// the execution total from fn_GetSumofExecutionofallTestScripts. A later report with the
        /// same key overwrites the earlier value.
        /// </summary>
        public HttpResponseMessage Get(string env,int histortyCount)
        {
            JObject resultSummary = new JObject();
            GenericClass gn = new GenericClass();
            string sumarybasepath = dirpath + @"Reports\TestSuiteSummaryfile\"+env+@"\";
            if (!IsInsideReportsFolder(sumarybasepath))
            {
                return Request.CreateResponse(HttpStatusCode.OK, resultSummary, "application/json");
            }
            AutomationStudio automationStudio = new AutomationStudio();
            List<string> AllSumarybasepath = automationStudio.GetAllFileNameFromFolderByOrder(sumarybasepath);
            if(AllSumarybasepath.Count==0)
            {
                return Request.CreateResponse(HttpStatusCode.OK, resultSummary, "application/json");
            }
            
            
            
            for (int i = 0; i < histortyCount; i++)
            {
                try
                {
                    // The name is expected to be underscore-separated: part 2 is a date in
                    // MM-dd-yyyy and part 3 is a time ending in ".html". A name without enough
                    // parts or with a bad date throws and that report is skipped.
                    string[] arr = AllSumarybasepath[i].Split('_');
                    string time = arr[2];
                    System.Globalization.CultureInfo culture = System.Globalization.CultureInfo.InvariantCulture;
                    DateTime dateTime = DateTime.ParseExact(time, "MM-dd-yyyy", culture);

                    string dateval = dateTime.ToString("dd MMM yyyy");

                    // The key reads "dd MMM yyyy | <time>", where <time> is the fourth name part
                    // with ".html" removed.
                    string actualDateWithExecutionTime = dateval.ToString() + " | " + arr[3].Replace(".html", "");
                    double value = gn.fn_GetSumofExecutionofallTestScripts(sumarybasepath+ AllSumarybasepath[i]);
                    resultSummary[actualDateWithExecutionTime] = value;
                }
                catch (Exception)
                {

                }
                
            }

            return Request.CreateResponse(HttpStatusCode.OK, resultSummary, "application/json");

        }
    }
}
