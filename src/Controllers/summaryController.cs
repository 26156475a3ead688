using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Web.Http;
using AutomationStudioAPI.Models;
using System.IO;
using System.Globalization;
using System.Web.Configuration;

namespace AutomationStudioAPI.Controllers
{
    public class summaryController : ApiController
    {
        public static string dirpath = WebConfigurationManager.AppSettings["RectjsDir"] + "WEB\\";

        // GET  /api/summary
        /// <summary>
        /// Get Summary report data according to specified No of Execution or specified date i.e. execution date.
        /// This API will be used when user want to get test Summary report data accordingto execution on web UI.
        /// </summary>
        /// <param name="env"></param>
        /// <param name="edate"></param>
        /// <param name="etime"></param>
        /// <returns></returns>
        public Dictionary<string, string> Get(string env, string edate, string etime = "")
        {
            int totalpasscount = 0;
            int totalfailcount = 0;
            string reportfolderpathenviornment = "";
            Dictionary<string, string> result = new Dictionary<string, string>(); ;
            // A null env throws here instead of returning empty.
            if(env.Trim()=="")
            {
                return result;
            }
            reportfolderpathenviornment = dirpath + "Reports\\TestSuiteSummaryfile\\" + env + "\\";
            if (!IsInsideFolder(reportfolderpathenviornment, dirpath + "Reports\\TestSuiteSummaryfile\\"))
            {
                return result;
            }
            AutomationStudio autostudio = new AutomationStudio();
            // Check "Execution Results"
            if (edate.Trim().ToLower().Contains("execution results"))
            {
                // Every digit in edate is joined into one number, so "Execution Results 10" gives
                // 10. Text with no digits throws, and that exception is not caught in this method.
                int number = Convert.ToInt32(Regex.Replace(edate, "[^0-9]+", "", RegexOptions.Compiled));
                // Prepare list of all file names in Folder according to Execution chronology
                List<string> htmlFileName = autostudio.GetAllFileNameFromFolderByOrder(reportfolderpathenviornment);
                // Asking for more runs than there are files makes the index throw inside the try,
                // so those runs are silently skipped and the totals cover only the existing files.
                for (int i = 0; i < number; i++)
                {
                    try
                    {
                        // File names must look like TestSummary_env_MM-dd-yyyy_time.html. Part 2
                        // is the date and part 3 is the time, so an env name that contains "_"
                        // shifts the parts, and those files are skipped.
                        string[] hfnlist = htmlFileName[i].Split('_');
                        CultureInfo culture = new CultureInfo("en-US");
                        DateTime dateTime = Convert.ToDateTime(hfnlist[2], culture);
                        string excutedate = dateTime.ToString("dd MMM yyyy");
                        string execdate = Convert.ToDateTime(hfnlist[2], culture).ToString("dd MMM yyyy");
                        List<int> gettotalpass = autostudio.GetTotalPassCount(reportfolderpathenviornment + htmlFileName[i]);
                        int totalpass = gettotalpass[0];
                        int totalfail = gettotalpass[1];
                        // Prepare dictionary for Excute date with No of Execution to send in response
                        result.Add(execdate + "|" + hfnlist[3].Replace(".html", ""), totalpass + "|" + totalfail);
                        // Total Pass
                        totalpasscount = totalpasscount + totalpass;
                        // Total Fail
                        totalfailcount = totalfailcount + totalfail;
                    }
                    catch(Exception e)
                    {
                    }
                }
                // Add Total Pass in Dictionary 
                result.Add("SummaryPass", totalpasscount.ToString());
                // Add Total Fail in Dictionary 
                result.Add("SummaryFail", totalfailcount.ToString());
            }
            else
            {
                try { 
                // The date is parsed with the server culture, then rendered as MM-dd-yyyy to match
                // the names of the report files.
                string date = Convert.ToDateTime(edate).ToString("MM-dd-yyyy");
                string htmlFileName = "TestSummary_" + env + "_" + date + "_" + etime + ".html";
                // This check stops etime from escaping the env folder, for example by containing
                // "..\".
                if (!IsInsideFolder(reportfolderpathenviornment + htmlFileName, reportfolderpathenviornment))
                {
                    throw new UnauthorizedAccessException();
                }
                edate = date; 
                // Get Count of TotalPass and TotalFail from html report file.
                List<int> gettotalpass = autostudio.GetTotalPassCount(reportfolderpathenviornment + htmlFileName);
                int totalpass = gettotalpass[0];
                int totalfail = gettotalpass[1];
                // get data of all modules for which report is to be populated.
                result = autostudio.GetTotalPassCountModuleWise(reportfolderpathenviornment + htmlFileName);
                // Add Total Pass in Dictionary after getting data of all modules
                result.Add("SummaryPass", totalpass.ToString());
                // Add Total Fail in Dictionary after getting data of all modules
                result.Add("SummaryFail", totalfail.ToString());
                }
                catch(Exception e)
                {
                }
            }
            return result;
        }

        // GET  /api/summary/1
        /// <summary>
        /// Get Data from container to populate report on status.html page of WEB UI.
        /// This will populate total No of days as sub container.
        /// </summary>
        /// <param name="dashboardtotaldays"></param>
        /// <returns></returns>
        public Dictionary<string, string> Get(int dashboardtotaldays)
        {
            Dictionary<string, string> result = new Dictionary<string, string>();
            // The keys run from "1" for today back to the count given, for earlier days. A zero or
            // negative count gives an empty result.
            for (int i = 0; i < dashboardtotaldays; i++)
            {
                string databyday;
                DateTime dateTime = DateTime.Now;
                // Subtract Present date with value of "i".
                dateTime = dateTime.AddDays(-i);
                // Get date in Specified format.
                databyday = dateTime.ToString("dd MMM yyyy");
                // Create Dictionary that time update in UI.
                result.Add((i + 1).ToString(), databyday);
            }
            return result;
        }

        // GET  /api/summary/env/id
        /// <summary>
        /// Get file names list and absolutepath list for a specific execution date and environment. 
        /// </summary>
        /// <param name="env"></param>
        /// <param name="executiondate"></param>
        /// <returns></returns>
        public Dictionary<string,string> Get(string env,string executiondate)
        {
            Dictionary<string, string> result = new Dictionary<string, string>();
            try
            {
                // Get data in specified format
            string date = Convert.ToDateTime(executiondate).ToString("MM-dd-yyyy");
            string reportfolderpathenviornment = dirpath + "Reports\\TestSuiteSummaryfile\\" + env + "\\";
            if (!IsInsideFolder(reportfolderpathenviornment, dirpath + "Reports\\TestSuiteSummaryfile\\"))
            {
                return result;
            }
                // According this filter htmlreport file on the basis od execution
            string partialfilenameinsummaryhtmlfile = "TestSummary_" + env + "_" + date + "_";
                // Get All Html file names related to execution.
            DirectoryInfo dinfo = new DirectoryInfo(reportfolderpathenviornment);
                // Filter htmlfile related to particular execution.
                FileInfo[] Files = dinfo.GetFiles("*" + partialfilenameinsummaryhtmlfile + "*.*");
            foreach (FileInfo file in Files)
            {
                // Parse to get time and create pair i.e. dictionary
                    string listofexecutiontime = file.Name.Replace(partialfilenameinsummaryhtmlfile, "").Replace(".html", "");
                    // Get Absolute path of htmlfile related to paricular time exection for same day.
                    string absfilepath = file.FullName;
                    result.Add(listofexecutiontime, absfilepath);
            }
            }
            catch(Exception e)
            {
            }
            return result;
        }
        public void Post([FromBody]string value)
        {
        }
        public void Put(int id, [FromBody]string value)
        {
        }
        public void Delete(int id)
        {
        }

        /// <summary>
        /// This is the same containment check as the other controllers: the base folder itself does
        /// not count, and any path error returns false.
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
