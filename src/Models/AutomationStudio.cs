/*
 * Holds the overview counts and reads report data. Folder listings come from the file system. Pass
 * and fail tallies are counted in a suite summary HTML page by the class of its status cells,
 * using HtmlAgilityPack and XPath, and a page with no matching cell counts as zero.
 */
using System;
using System.Collections.Generic;
using System.IO;
using HtmlAgilityPack;

namespace AutomationStudioAPI.Models
{
    /// <summary>
    /// The studio overview figures (GET api/AS) and the folder and suite summary readers the
    /// controllers use; the file helpers come from GenericClass.
    /// </summary>
    public class AutomationStudio : GenericClass
    {
        public int totaltestscripts { get; set; }
        public int totalcomponents { get; set; }
        public int totalcustomfunction { get; set; }
        public int lastresult { get; set; }
        public int totalpass { get; set; }
        public int totalfail { get; set; }

        /// <summary>
        /// Subfolder names of a folder, keyed "Module1".."ModuleN".
        /// </summary>
        public Dictionary<string, string> GetAllFolderName(string dir)
        {
            Dictionary<string, string> folders = new Dictionary<string, string>();
            // If the folder is missing or cannot be read, the exception is swallowed and the names
            // gathered so far, possibly none, are returned.
            try
            {
                foreach (DirectoryInfo d in new DirectoryInfo(dir).GetDirectories())
                {
                    // Keys follow enumeration order: for subfolders A then B, A gets "Module1" and
                    // B gets "Module2". Count grows with each Add, so keys never repeat.
                    folders.Add("Module" + (folders.Count + 1).ToString(), d.Name);
                }
            }
            catch (Exception)
            {
            }
            return folders;
        }

        /// <summary>
        /// [pass, fail]: the status cells of a suite summary written by CreateTestSuiteSummaryReports.
        /// </summary>
        public List<int> GetTotalPassCount(string summaryHtmlPath)
        {
            HtmlDocument d = new HtmlDocument();
            // A missing file throws out of this method, unlike GetAllFolderName.
            d.Load(summaryHtmlPath);
            return new List<int> { CountNodes(d, "//td[@class='tdborder_1_Pass']"), CountNodes(d, "//td[@class='tdborder_1_Fail']") };
        }

        /// <summary>
        /// Per module of a suite summary: "pass|fail".
        /// </summary>
        public Dictionary<string, string> GetTotalPassCountModuleWise(string summaryHtmlPath)
        {
            Dictionary<string, string> result = new Dictionary<string, string>();
            HtmlDocument d = new HtmlDocument();
            d.Load(summaryHtmlPath);
            Dictionary<string, int[]> counts = new Dictionary<string, int[]>();
            // Only rows holding a Pass or Fail cell are taken. Each row counts once: as a pass if
            // it has a Pass cell, otherwise as a fail.
            HtmlNodeCollection rows = d.DocumentNode.SelectNodes("//tr[td[@class='tdborder_1_Pass' or @class='tdborder_1_Fail']]");
            // SelectNodes gives null when nothing matches, so the loop runs over an empty array
            // and an empty dictionary is returned.
            foreach (HtmlNode row in (IEnumerable<HtmlNode>)rows ?? new HtmlNode[0])
            {
                // The module name is the row's second cell, and rows with the same name are
                // tallied together.
                string module = row.SelectSingleNode("td[2]").InnerText;
                if (!counts.ContainsKey(module))
                {
                    counts[module] = new int[2];
                }
                counts[module][row.SelectSingleNode("td[@class='tdborder_1_Pass']") != null ? 0 : 1]++;
            }
            foreach (KeyValuePair<string, int[]> count in counts)
            {
                // For example, a module with 3 Pass rows and 1 Fail row gives "3|1".
                result.Add(count.Key, count.Value[0] + "|" + count.Value[1]);
            }
            return result;
        }

        private static int CountNodes(HtmlDocument d, string xpath)
        {
            HtmlNodeCollection nodes = d.DocumentNode.SelectNodes(xpath);
            return nodes == null ? 0 : nodes.Count;
        }
    }

    public class ASModel
    {
    }

    public class ReportConfiguration
    {
    }
}
