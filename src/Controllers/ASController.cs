/*
 * Builds a one-item dashboard summary for the WEB folder under the RectjsDir setting. It counts
 * module folders, the script folders inside them and custom function files, then reads pass and
 * fail totals from the newest test suite summary report. Missing Modules, CustomFunction and
 * TestSuite folders are created on the fly with creation errors swallowed, and their counts stay
 * zero. Counting and report parsing are delegated to AutomationStudio helper methods.
 */
using RestSharp;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Web.Configuration;
using System.Web.Http;
using AutomationStudioAPI.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using static AutomationStudioAPI.Models.ASModel;
using static AutomationStudioAPI.Models.ReportConfiguration;


namespace AutomationStudioAPI.Controllers
{
    public class ASController : ApiController
    {
        /// <summary>
        /// Single-element array that Get fills in and returns as a list; the initializer sets every
        /// count to zero, which is what callers see when no report data is found.
        /// </summary>
        AutomationStudio[] AU = new[] { new AutomationStudio() { totaltestscripts = 0, totalcomponents = 0, totalcustomfunction = 0,
                                                            lastresult = 0, totalpass = 0, totalfail = 0 } };
        /// <summary>
        /// Root for every path in Get; the setting value is concatenated directly, so it needs a
        /// trailing path separator for WEB\\ to land inside it.
        /// </summary>
        public static string dirpath = WebConfigurationManager.AppSettings["RectjsDir"] + "WEB\\";
        // GET: api/AS
        public List<AutomationStudio> Get()
        {
            AutomationStudio AS = new AutomationStudio();
            int Modulecount = 0;
            int scriptcount = 0;
            int customcount = 0;
            if (!Directory.Exists(dirpath + "Modules"))
            {
                try
                {
                    Directory.CreateDirectory(dirpath + "Modules");
                }
                catch (Exception)
                {
                }
                Modulecount = 0;
            }
            else
            {
                // Each subfolder of Modules counts as one component.
                Modulecount = AS.GetSubFolderCount(dirpath + "Modules");
            }
            if (!Directory.Exists(dirpath + "CustomFunction"))
            {
                try
                {
                    Directory.CreateDirectory(dirpath + "CustomFunction");
                }
                catch (Exception)
                {
                }
                customcount = 0;
            }
            else
            {
                // Only files directly in CustomFunction are counted; files in its subfolders are
                // not.
                customcount = new DirectoryInfo(dirpath + "CustomFunction").GetFiles().Length;
            }
            if (!Directory.Exists(dirpath + "TestSuite"))
            {
                try
                {
                    Directory.CreateDirectory(dirpath + "TestSuite");
                }
                catch (Exception)
                {
                }
            }
            DirectoryInfo testcasedir = new DirectoryInfo(dirpath + "Modules");
            string[] subdirs = Directory.GetDirectories(dirpath + "Modules");
            // Script count is the sum of subfolder counts one level below each module, so modules
            // holding 3 and 2 subfolders give 5.
            foreach (string dir in subdirs)
            {
                DirectoryInfo subdir = new DirectoryInfo(dir);
                scriptcount += AS.GetSubFolderCount(subdir.FullName);
            }
            string lastfile = AS.GetLatestFilefromFolder(dirpath + "Reports\\TestSuiteSummaryfile");
            // With no summary file, the folder counts are still reported but every result field is
            // reset to zero.
            if (lastfile.Trim() == "")
            {
                AU[0].totalcomponents = Modulecount;
                AU[0].totalcustomfunction = customcount;
                AU[0].totaltestscripts = scriptcount;
                AU[0].lastresult = 0;
                AU[0].totalpass = 0;
                AU[0].totalfail = 0;
                return AU.ToList();
            }
            // The helper's list is read as the pass count at index 0 and the fail count at index
            // 1.
            List<int> countresult = AS.GetTotalPassCount(dirpath + "Reports\\TestSuiteSummaryfile\\" + lastfile);
            if (countresult.Count > 0)
            {
                var totalpass = countresult[0];
                var totalfail = countresult[1];
                for (int count = 0; count < AU.Count(); count++)
                {
                    AU[count].totalcomponents = Modulecount;
                    AU[count].totalcustomfunction = customcount;
                    AU[count].totaltestscripts = scriptcount;
                    // lastresult is the total run in the latest report, so 7 passes and 2 failures
                    // give 9.
                    AU[count].lastresult = totalpass + totalfail;
                    AU[count].totalpass = totalpass;
                    AU[count].totalfail = totalfail;
                }
            }
            // If the helper returned an empty list, the counts gathered above are not copied into
            // AU.
            return AU.ToList();
        }
    }
}
