/*
 * Shared helpers for a test automation service. They list and edit files under folders built from
 * the web.config "RectjsDir" setting, and resolve ${{...}} placeholders and
 * c./t./utility./session. expressions against JSON test data. They also drive Selenium browsers by
 * reflecting onto KeyWordClass and Utility, write HTML step and suite reports through a
 * caller-owned StreamWriter, and send REST calls through RestSharp. The central flow is
 * ExecuteTestSctiptBasedonLine: for each numbered step it evaluates the locator and value, finds
 * the element (falling back to alternative locators), invokes the keyword and appends a report row
 * with ReportStepNew. The report markup fits the order CreateHTMlHeaderNew, ReportStepNew per
 * step, EndTestCase, then NewCreateHTMLFooterReport, because each piece closes tables the previous
 * one left open. The class keeps no instance fields; its static fields hold paths read once from
 * web.config and two fixed text offsets.
 */
using RestSharp;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using OpenQA.Selenium;
using OpenQA.Selenium.Chrome;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Web;
using System.Threading.Tasks;
using OpenQA.Selenium.Interactions;
using System.Text.RegularExpressions;
using System.Net.Http;
using OpenQA.Selenium.Remote;
using System.Globalization;
using System.Threading;
using System.Net.Mail;
using System.Net;
using OpenQA.Selenium.Firefox;
using OpenQA.Selenium.IE;
using static AutomationStudioAPI.GenericClass;
using System.Data;
using RestSharp.Serialization.Xml;
using RestSharp.Serializers;
using RestSharp.Deserializers;
using OpenQA.Selenium.Support.UI;
using HtmlAgilityPack;
using System.Net.Sockets;
using System.Configuration;
using System.Web.Configuration;
using System.ComponentModel;

namespace AutomationStudioAPI
{
    /// <summary>
    /// Instances carry no state, so methods here freely create a new GenericClass for a single
    /// call, as ExecuteTestSctiptBasedonLine and EvaluteTestDataExpression do.
    /// </summary>
    public class GenericClass
    {
        /// <summary>
        /// Base URL that replaces the ReportRootFolder prefix in report links, turning a file path
        /// under the report folder into a link served by the web server.
        /// </summary>
        public static string WebServerReportsPath = WebConfigurationManager.AppSettings["ReportPublishURL"];
        /// <summary>
        /// All the RectjsDir-based paths append text directly, so the setting must end with a path
        /// separator; if the key is missing, the null concatenates as empty text and the paths
        /// become relative, such as "WEB\Reports\".
        /// </summary>
        public static string ReportRootFolder = WebConfigurationManager.AppSettings["RectjsDir"] + "WEB\\Reports\\";
        /// <summary>
        /// Driver executables folder passed to the local Firefox, Chrome and IE drivers; unlike the
        /// neighbouring paths, its backslashes are converted to the platform separator.
        /// </summary>
        public static string ThirdPartyExe = (WebConfigurationManager.AppSettings["RectjsDir"] + "WEB\\SeleniumDLL\\").Replace('\\', Path.DirectorySeparatorChar);
        /// <summary>
        /// Root for the web side's TestData\Configuration.json, OR\OR.json, CustomFunction folder
        /// and e-mail template, all joined with backslashes.
        /// </summary>
        public static string dirpath = WebConfigurationManager.AppSettings["RectjsDir"] + "WEB\\";
        /// <summary>
        /// Root for the API side's TestData, which holds globalVariable.json and the
        /// per-environment PostVariable files read by GetDecryptvalue and the post-variable
        /// methods.
        /// </summary>
        public static string apidirpath = WebConfigurationManager.AppSettings["RectjsDir"] + "API\\";
        // The posted text stands inside JToken.ToString() of {"<text>": ""}: after "{", a line end,
        // two spaces and a quote, and before a quote, ": \"\"", a line end and "}". The line end is
        // the platform's (CRLF on Windows, LF here).
        public static readonly int BodyCutStart = 4 + Environment.NewLine.Length;
        /// <summary>
        /// On Windows these are 6 and 14: the text starts at index 6, and a wrapped text of n
        /// characters has a ToString() of n + 14 characters, because the length counts both sides
        /// (4 + line end before, 6 + line end after).
        /// </summary>
        public static readonly int BodyCutLength = 10 + 2 * Environment.NewLine.Length;

        // The text of a form-posted body, which Web API binds as {"<text>": ""}, as it was posted;
        // any other JSON (a plain JSON body, a stored file) is returned unchanged.
        public static string PostedText(string json)
        {
            // JToken.Parse throws on malformed text, and the callers in this class catch that; an
            // array or scalar gives a null cast, so it falls through to returning json.
            JObject wrapper = JToken.Parse(json) as JObject;
            JProperty only = wrapper != null && wrapper.Count == 1 ? wrapper.First as JProperty : null;
            // Example: {"[1,2]": ""} returns [1,2], while {"a": 1}, {"a": "x"} or an object with
            // two properties is returned as the original string.
            return only != null && only.Value.Type == JTokenType.String && (string)only.Value == "" ? only.Name : json;
        }

        /// <summary>
        /// Returns false both when the folder already exists and when creation left no folder, so
        /// false does not by itself mean an error; invalid paths or denied access throw to the
        /// caller.
        /// </summary>
        public bool CreateDirectory(string DirectoryName)
        {
            if (Directory.Exists(DirectoryName))
            {
                return false;
            }
            else
            {
                Directory.CreateDirectory(DirectoryName);
                if(Directory.Exists(DirectoryName))
                {
                    return true;
                }
                return false;
            }
        }


        /// <summary>
        /// Counts only immediate subfolders; a missing or unreadable folder is swallowed and
        /// reported as 0, the same as an empty one.
        /// </summary>
        public int GetSubFolderCount(string FoldernameWithPath)
        {
            int FoldernameCount = 0;
            try
            {
                var mydir = Directory.GetDirectories(FoldernameWithPath);
                    FoldernameCount = mydir.Length;

            }
            catch (Exception)
            {

            }
            return FoldernameCount;
        }

        /// <summary>
        /// Returns the immediate subfolder names in the order the file system lists them; a failure
        /// yields whatever names were gathered, usually none.
        /// </summary>
        public List<string> GetAllSubFolderName(string FoldernameWithPath)
        {
            List<string> lstfoldernameCount = new List<string>();
            try
            {
                DateTime newest = new DateTime(1900, 1, 1);
                string dir;

                foreach (var d in new DirectoryInfo(FoldernameWithPath)
                                             .GetDirectories())
                {
                    var modified = d.LastWriteTime;
                    lstfoldernameCount.Add(d.Name);

                    if (modified > newest)
                    {
                        dir = d.FullName;
                        newest = modified;
                    }
                }
            }
            catch (Exception)
            {

            }
            return lstfoldernameCount;
        }

        /// <summary>
        /// Returns the name of whichever file Directory.GetFiles lists first, which is not a sorted
        /// or newest choice; an empty or missing folder throws inside the try and yields "".
        /// </summary>
        public string GetFileNameFromFolder(string FolderPath)
        {
            string filename = "";
            try
            {
                string[] files = Directory.GetFiles(FolderPath);
                filename = Path.GetFileName(files[0]);

            }
            catch (Exception)
            {

            }
            return filename;
        }

        public List<string> GetAllFileNameFromFolder(string FolderPath)
        {
            List<string> lstfilename = new List<string>();
            try
            {
                string[] files = Directory.GetFiles(FolderPath);
                for (int i = 0; i < files.Length; i++)
                {
                    // Replace removes every ".txt" occurrence, not just the extension, so
                    // "a.txt.bak" becomes "a.bak".
                    lstfilename.Add(Path.GetFileName(files[i]).Replace(".txt", ""));
                }
            }
            catch (Exception)
            {

            }
            return lstfilename;
        }

        /// <summary>
        /// Builds {"1": name, "2": name, ...} numbered from 1 in listing order, each name with
        /// every ".json" occurrence removed; a folder error leaves the object empty.
        /// </summary>
        public JObject GetAllJsonFileFromFolder(string FolderPath)
        {
            JObject joFiles = new JObject();
            try
            {
                string[] files = Directory.GetFiles(FolderPath);
                for (int i = 0; i < files.Length; i++)
                {
                    joFiles[(i + 1).ToString()] = Path.GetFileName(files[i]).Replace(".json", "");
                }
            }
            catch (Exception)
            {

            }
            return joFiles;
        }

        

        /// <summary>
        /// partialName is a Directory.GetFiles search pattern, so wildcards such as "*Login*"
        /// apply, and success true means a match was found. There is no try, so a missing folder
        /// throws to the caller.
        /// </summary>
        public JObject CheckfileExistanceBasedonPartialName(string filePath, string partialName)
        {
            JObject joFiles = new JObject();
            var files = Directory.GetFiles(filePath, partialName);
            if(files.Length!=0)
            {
                
                joFiles["success"] = true;
                joFiles["servermessage"] = "Name already taken";
            }
            else
            {
                joFiles["success"] = false;
                joFiles["servermessage"] = "File does not exist";
            }
            return joFiles;
        }

        /// <summary>
        /// Uses the same pattern search as CheckfileExistanceBasedonPartialName but returns the
        /// full path of the first match, or "" when nothing matches.
        /// </summary>
        public string getFileFullPathBasedonPartialName(string filePath, string partialName)
        {
            string filePathToReturn = "";
            var files = Directory.GetFiles(filePath, partialName);
            if (files.Length != 0)
            {
                filePathToReturn = files[0];
                
            }
            return filePathToReturn;
        }


        /// <summary>
        /// Prefix is a search pattern; each match is stored under a 1-based key after removing
        /// ".json" and then the first seven characters.
        /// </summary>
        public JObject GetFileNameBaseonPrefixandExtension(string FolderPath,string Prefix)
        {
            JObject joFiles = new JObject();
            try
            {
                DirectoryInfo d = new DirectoryInfo(FolderPath);
                FileInfo[] Files = d.GetFiles(Prefix);
                for (int i = 0; i < Files.Length; i++)
                {
                    // A name shorter than seven characters after the removal throws here; the
                    // catch ends the loop and returns only the entries already added.
                    joFiles[(i + 1).ToString()] = Files[i].Name.Replace(".json", "").Substring(7);
                }
            }
            catch (Exception)
            {

            }
            return joFiles;
        }

        public JObject GetAllComponent(string FolderPath, string Prefix)
        {
            JObject joFiles = new JObject();
            try
            {
                DirectoryInfo d = new DirectoryInfo(FolderPath);
                FileInfo[] Files = d.GetFiles(Prefix);
                string cname;
                foreach (FileInfo file in Files)
                {
                    cname = file.Name.Split('@')[0].Trim();
                    if (!joFiles.ContainsKey(cname))
                    {
                        joFiles[cname] = cname;
                    }

                }

            }
            catch (Exception)
            {

            }
            return joFiles;
        }

        public JObject GetAllAPIScript(string FolderPath, string Prefix)
        {
            JObject joFiles = new JObject();
            try
            {
                DirectoryInfo d = new DirectoryInfo(FolderPath);
                FileInfo[] Files = d.GetFiles(Prefix);
                string cname;
                foreach (FileInfo file in Files)
                {
                    cname = file.Name.Split('@')[1].Trim().Replace(".json", "");
                    if (!joFiles.ContainsKey(cname))
                    {
                        joFiles[cname] = cname;
                    }

                }

            }
            catch (Exception)
            {

            }
            return joFiles;
        }

        public JObject GetFullFileNameBaseonPrefixandExtension(string FolderPath, string Prefix)
        {
            JObject joFiles = new JObject();
            try
            {
                DirectoryInfo d = new DirectoryInfo(FolderPath);
                FileInfo[] Files = d.GetFiles(Prefix);
                for (int i = 0; i < Files.Length; i++)
                {
                    joFiles[(i + 1).ToString()] = Files[i].Name.Replace(".json", "");
                }
            }
            catch (Exception)
            {

            }
            return joFiles;
        }

        /// <summary>
        /// Lists, under keys "1", "2", and so on, the part after '@' of every file whose name does
        /// not start with "Global@"; j advances only for kept files, so the keys stay contiguous.
        /// </summary>
        public JObject GetFileNamewhichNotStartedwithprefix(string FolderPath)
        {
            JObject joFiles = new JObject();
            try
            {
                DirectoryInfo d = new DirectoryInfo(FolderPath);
                FileInfo[] Files = d.GetFiles();
                int j = 1;
                for (int i = 0; i < Files.Length; i++)
                {
                    if(!Files[i].Name.StartsWith("Global@"))
                    {
                        string cusFunName = Files[i].Name.Replace(".json", "").Split('@')[1];
                        joFiles[j.ToString()] = cusFunName;
                        j++;
                    }
                    
                }
            }
            catch (Exception)
            {

            }
            return joFiles;
        }

        /// <summary>
        /// Collects the distinct text before '@' from files whose extension contains "json" in any
        /// case and whose name does not start with "Global@"; each name maps to itself.
        /// </summary>
        public JObject GetComponentNamewhichNotStartedwithGlobal(string FolderPath)
        {
            JObject joFiles = new JObject();
            try
            {
                DirectoryInfo d = new DirectoryInfo(FolderPath);
                FileInfo[] Files = d.GetFiles();
                int j = 1;
                for (int i = 0; i < Files.Length; i++)
                {
                    if (Files[i].Extension.ToLower().Contains("json") && !Files[i].Name.StartsWith("Global@"))
                    {
                        string cusFunName = Files[i].Name.Replace(".json", "").Split('@')[0];
                        if (!joFiles.ContainsKey(cusFunName))
                        {
                            joFiles[cusFunName] = cusFunName;
                            j++;
                        }
                    }
                        
                }
            }
            catch (Exception)
            {

            }
            return joFiles;
        }


        /// <summary>
        /// Adds to the global variable file every key of Input that the file lacks, with an empty
        /// value, and rewrites the file only when something was added. Input values must be strings
        /// for the dictionary conversion, otherwise it returns false; a missing or malformed file
        /// also gives false.
        /// </summary>
        public bool checkandAddGlobalvariable(JObject Input,string pathtocheck)
        {
            try
            {
                JObject joInvalidResult = new JObject();
                string txtGlobalVariable = File.ReadAllText(pathtocheck);
                JObject joGlobalVariable = JObject.Parse(txtGlobalVariable);
                Dictionary<string, string> itemList = JsonConvert.DeserializeObject<Dictionary<string, string>>(Input.ToString());
                foreach (KeyValuePair<string, string> item in itemList)
                {
                    string itemname = item.Key;
                    // The lookup trims the key but the stored key is untrimmed, so " a" counts as
                    // present when "a" exists and is added as " a" otherwise.
                    if (!joGlobalVariable.ContainsKey(itemname.Trim()))
                    {
                        joInvalidResult[itemname] = "";
                        joGlobalVariable[itemname] = "";

                    }
                }
                if (joInvalidResult.Count > 0)
                {
                    string JsonContent = JsonConvert.SerializeObject(joGlobalVariable, Newtonsoft.Json.Formatting.Indented);
                    File.WriteAllText(pathtocheck, JsonContent);
                }
            }
            catch (Exception)
            {

                return false; ;
            }
            return true;
        }

        /// <summary>
        /// Resolves path and rejects it, throwing UnauthorizedAccessException, unless it lies under
        /// baseFolder; every caller wraps this in a try, so a rejected name behaves like a missing
        /// file.
        /// </summary>
        private static string EnsureInsideFolder(string baseFolder, string path)
        {
            // The trailing separator makes the check compare whole folder names: with base "Data",
            // "Data2\x.json" does not start with "Data\" and is rejected. Case is ignored in the
            // comparison.
            string fullBase = Path.GetFullPath(baseFolder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            string fullPath = Path.GetFullPath(path);
            if (!fullPath.StartsWith(fullBase, StringComparison.OrdinalIgnoreCase))
            {
                throw new UnauthorizedAccessException("Path is outside the data folder.");
            }
            return fullPath;
        }

        /// <summary>
        /// Replaces each ${{name}} in Input with a value and returns the result; Input without
        /// "${{" comes back unchanged. Names starting "utility." call a Utility method, names of
        /// the form file.key read key from PostVariable\env\file.json, and other names are looked
        /// up in PostVariable\env\scriptname.json.
        /// </summary>
        public string GetDecryptvalue(string Input,string env, string scriptname="")
        {
            string postvariableroot = apidirpath + "TestData\\PostVariable\\";
            string testdatapath = apidirpath+ "TestData\\PostVariable\\"+env+"\\";

            string value = Input;
            if (Input.Contains("${{"))
            {
                // Splitting on "${{" puts the text before the first placeholder in element 0, so
                // the loop starts at 1; "a${{x.y}}b" gives ["a", "x.y}}b"], and the name runs up
                // to the first "}}".
                string[] lstaction = Input.Split(new[] { "${{" }, StringSplitOptions.None);

                for (int j = 1; j < lstaction.Length; j++)
                {
                    try
                    {
                        // A piece without "}}" takes its whole rest as the name; that name's
                        // Replace then matches nothing, and the text stays as it was.
                        string variablename = lstaction[j].Split(new[] { "}}" }, StringSplitOptions.None)[0];
                        if(variablename.StartsWith("utility."))
                        {
                            string variablevalue="";
                            // For "utility.GetDate(a,b)" this gives function "GetDate" and
                            // arguments ["a", "b"]; a non-Pass or missing status leaves the value
                            // empty.
                            string testfunction = fnGet_UtilityFunctionName(variablename);
                            List<string> argument = fnGet_UtilityFunctionArguments(variablename);
                            JObject status = CallingUtility(testfunction, argument.ToArray());
                            try
                            {
                                string checkstatus = status["status"].ToString();
                                if (checkstatus == "Pass")
                                {
                                    variablevalue = status["message"].ToString();
                                }
                            }
                            catch (Exception)
                            {
                                
                            }
                            
                            // Replace swaps every occurrence of the same placeholder at once, so
                            // later pieces that name it find nothing left to replace.
                            value = value.Replace("${{" + variablename + "}}", variablevalue);
                        }
                        else {
                            try
                            {
                                // Only the first two dot-separated parts are used: "login.token.x"
                                // reads key "token" from login.json. A name without a dot throws
                                // on lst[1] and falls to the script-file lookup below.
                                string[] lst = variablename.Split('.');
                                string keyname = lst[0];
                                string subkeyname = lst[1];
                                // The environment and file name come from the caller and the
                                // placeholder, so the path is kept under the PostVariable root; a
                                // path that escapes it throws and takes the fallback.
                                string filename = EnsureInsideFolder(postvariableroot, testdatapath + keyname + ".json");
                                JObject jo = JObject.Parse(File.ReadAllText(filename));
                                // A missing key makes jo[subkeyname] null, so the ToString call
                                // throws, which also sends the name to the fallback.
                                string variablevalue = jo[subkeyname].ToString();
                                value = value.Replace("${{" + variablename + "}}", variablevalue);
                            }
                            catch (Exception)
                            {
                                try
                                {
                                    // Fallback: the whole name, dots included, is looked up as a
                                    // key in the script's own post-variable file.
                                    string filename = EnsureInsideFolder(postvariableroot, testdatapath + scriptname + ".json");
                                    JObject jo = JObject.Parse(File.ReadAllText(filename));
                                    string variablevalue = jo[variablename].ToString();
                                    value = value.Replace("${{" + variablename + "}}", variablevalue);
                                }
                                catch (Exception)
                                {
                                    // A name that neither lookup resolves is removed from the text
                                    // rather than left in place.
                                    value = value.Replace("${{" + variablename + "}}", "");
                                }


                            }

                        }
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            else
            {
                return Input;
            }
            return value;
        }



        /// <summary>
        /// Collects the ${{name}} markers from the URL and the body into one JSON object with empty
        /// values and writes it to filePath, replacing its content. Repeated names collapse to one
        /// key, nothing is written when no marker is found, and any failure returns false.
        /// </summary>
        public bool GetallPrescriptvariableandSave(string relativeURL, string HttpBody,string filePath)
        {
            try
            {
                JObject jsonvariable = new JObject();
                if (relativeURL.Contains("${{"))
                {
                    string[] lstAction = relativeURL.Split(new[] { "${{" }, StringSplitOptions.None);

                    for (int j = 1; j < lstAction.Length; j++)
                    {
                        // The name runs to the first "}}" after the marker: in "/u/${{user.id}}/x"
                        // the name is "user.id".
                        string variablename = lstAction[j].Split(new[] { "}}" }, StringSplitOptions.None)[0];
                        
                        jsonvariable[variablename] = "";
                    }
                }

                if (HttpBody.Contains("${{"))
                {
                    string[] lstAction = HttpBody.Split(new[] { "${{" }, StringSplitOptions.None);

                    for (int j = 1; j < lstAction.Length; j++)
                    {
                        
                        string variablename = lstAction[j].Split(new[] { "}}" }, StringSplitOptions.None)[0];

                        jsonvariable[variablename] = "";
                    }
                }

                if (jsonvariable.Count > 0)
                {
                    File.Create(filePath).Close();
                    string JsonContent = JsonConvert.SerializeObject(jsonvariable, Newtonsoft.Json.Formatting.Indented);
                    File.WriteAllText(filePath, JsonContent);
                }
            }
            catch (Exception)
            {
                return false;
            }
            return true;
           

        }


        /// <summary>
        /// Sets every key of the named PostVariable file to "" in globalVariable.json, overwriting
        /// values already there, and returns those keys with empty values. The global file is
        /// rewritten only when the post-variable file has at least one key.
        /// </summary>
        public JObject GetPostvariableNameWithValuefromGlobal(string GbName,string ResponseBody,string ResponseHeader)
        {
            JObject joFiles = new JObject();
            try
            {
                // GbName comes from the caller, so the file path is kept under the PostVariable
                // folder; a rejected or missing file leaves the result empty and writes nothing.
                string filePath = EnsureInsideFolder(apidirpath + "TestData\\PostVariable\\", apidirpath + "TestData\\PostVariable\\"+GbName+".json");
                string globalfilePath = apidirpath + "TestData\\globalVariable.json";
                JObject joGlobal = new JObject();
                string cont = File.ReadAllText(globalfilePath);
                joGlobal = JObject.Parse(cont);

                // The post-variable file must map names to strings; any other shape throws, and
                // the outer catch returns an empty result without writing.
                Dictionary<string, string> itemList = JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(filePath));
                foreach (KeyValuePair<string, string> item in itemList)
                {
                    string itemname = item.Key;
                    try
                    {
                        joGlobal[itemname] = "";
                        joFiles[itemname] = "";
                    }
                    catch (Exception)
                    {

                    }
                }
                if(joFiles.Count>0)
                {
                    string JsonContent = JsonConvert.SerializeObject(joGlobal, Newtonsoft.Json.Formatting.Indented);
                    File.WriteAllText(globalfilePath, JsonContent);
                }
            }
            catch (Exception)
            {

            }
            return joFiles;
        }

        
        /// <summary>
        /// Returns the current global value of each non-"utility." key in the named PostVariable
        /// file, read from globalVariable.json; a key absent from the global file gets "". Nothing
        /// is written.
        /// </summary>
        public JObject SavePostVariableafterExecution(string GbName)
        {
            JObject joFiles = new JObject();
            try
            {
                string filePath = EnsureInsideFolder(apidirpath + "TestData\\PostVariable\\", apidirpath + "TestData\\PostVariable\\" + GbName + ".json");
                string globalfilePath = apidirpath + "TestData\\globalVariable.json";
                JObject joGlobal = new JObject();
                string cont = File.ReadAllText(globalfilePath);
                joGlobal = JObject.Parse(cont);

                Dictionary<string, string> itemList = JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(filePath));
                foreach (KeyValuePair<string, string> item in itemList)
                {
                    string itemname = item.Key;
                    if (!itemname.StartsWith("utility."))
                    {
                        string variablevalue = "";
                        try
                        {
                            // A missing key gives null, and the ToString call throws, which the
                            // catch turns into an empty value.
                            variablevalue = joGlobal[itemname].ToString();
                        }
                        catch (Exception)
                        {

                        }
                        joFiles[itemname] = variablevalue;
                    }
                }

            }
            catch (Exception)
            {

            }
            return joFiles;
        }



        /// <summary>
        /// Lists file names newest first by last write time in UTC; unlike
        /// GetAllFileNameFromFolder, the names keep their extensions.
        /// </summary>
        public List<string> GetAllFileNameFromFolderByOrder(string FolderPath)
        {
            List<string> lstfilename = new List<string>();
            try
            {
                var directory = new DirectoryInfo(FolderPath);
                var lstfiles = directory.GetFiles()
                            .OrderByDescending(p => p.LastWriteTimeUtc).ToArray();
                for (int i = 0; i < lstfiles.Length; i++)
                {
                    lstfilename.Add(lstfiles[i].Name);
                }
            }
            catch (Exception)
            {

            }
            return lstfilename;
        }

        /// <summary>
        /// Searches the whole tree: each subfolder contributes its own newest file through
        /// recursion, and the combined set is ordered by last write time. Empty subfolders
        /// contribute null, which is ordered as the oldest, so the result is null only when the
        /// tree holds no file at all.
        /// </summary>
        public FileInfo GetNewestFile(DirectoryInfo directory)
        {
            return directory.GetFiles()
                .Union(directory.GetDirectories().Select(d => GetNewestFile(d)))
                .OrderByDescending(f => (f == null ? DateTime.MinValue : f.LastWriteTime))
                .FirstOrDefault();
        }

        /// <summary>
        /// Polls document.readyState for up to 60 seconds until it reads "complete"; a timeout, or
        /// a driver that cannot run scripts, is swallowed, so callers continue as if the page had
        /// loaded.
        /// </summary>
        public void WaitForPageLoad(IWebDriver driver)
        {
            try
            {
                var wait = new WebDriverWait(driver, TimeSpan.FromSeconds(60));
                wait.Until(driver1 => ((IJavaScriptExecutor)driver).
                ExecuteScript("return document.readyState").Equals("complete"));
                var checkreadystate = ((IJavaScriptExecutor)driver).
                ExecuteScript("return document.readyState").ToString();
                checkreadystate.ToLower().Contains("complete");

            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Returns the browser version from the driver's capabilities, or "" for a null driver or
        /// any failure; the cast requires a driver derived from RemoteWebDriver.
        /// </summary>
        public string GetBrowserVersion(IWebDriver driver)
        {
            string Version = "";
            if (driver == null)
            {
                return Version;
            }
            try
            {
                ICapabilities cap = ((RemoteWebDriver)driver).Capabilities;
                try
                {
                    // The older "version" capability is tried first; when that read fails or gives
                    // "", the W3C "browserVersion" key is read next.
                    Version = cap.GetCapability("version").ToString();
                }
                catch (Exception)
                {
                }
                if(Version=="")
                {
                    Version = cap.GetCapability("browserVersion").ToString();
                }
                return Version;
            }
            catch (Exception)
            {

            }
            return Version;
        }


        /// <summary>
        /// Appends one five-column row (step, description, actual result, status, screenshot link)
        /// to the step table opened by NewScriptHeaderNew, saving a screenshot first when asked.
        /// Status pass, done or warning gets the pass style and anything else the fail style. Any
        /// exception, such as a non-numeric Itearation, stops the row where it occurred, and
        /// nothing is reported.
        /// </summary>
        public void ReportStepNew(string ScreenShotOption,string TestStep, string Itearation, string StepDescription, string ActualDescription, string Status,
           string TestReportFolder, StreamWriter oReportWriter, IWebDriver driver, Dictionary<string, string> tbl=null)
        {
            string screenshotpath = "";
            string screenshotname = "";
            try
            {
                // Itearation is zero-based, so iteration "0" and step "3" give "1_STEP-3", saved
                // as 1_STEP-3.png in the report folder; spaces are removed from the name.
                screenshotname = (Convert.ToInt32(Itearation) + 1) + "_STEP-" + TestStep;
                screenshotname = screenshotname.Replace(" ", "");
                screenshotpath = TestReportFolder + "\\" + screenshotname + ".png";
                // With "for each step" a screenshot is taken for every row before the status is
                // known; "for step failure" defers it to the fail branch.
                if (ScreenShotOption.ToLower().Trim().Equals("for each step"))
                {
                    SaveScreenShot(driver, screenshotpath);
                }
                oReportWriter.WriteLine("<tr>");
                oReportWriter.WriteLine("<TD class='tdborder_1'>" + TestStep + "</TD>");
                oReportWriter.WriteLine("<td class ='tdborder_1'>" + StepDescription + "</td>");

                try
                {
                    // A null tbl throws here, and the catch writes the plain cell instead, so
                    // callers may pass null or an empty dictionary when there is no parameter
                    // table.
                    if(tbl.Keys.Count==0)
                    {
                        oReportWriter.WriteLine("<td class ='tdborder_1'  >" + ActualDescription + "</td>"); // not passed anything
                    }
                    else
                    {
                        oReportWriter.WriteLine("<td class ='tdborder_1'> " + ActualDescription);
                        CreateTablewithinCell(oReportWriter, tbl);
                        oReportWriter.WriteLine("</td'>");
                    }
                }
                catch (Exception)
                {
                    oReportWriter.WriteLine("<td class ='tdborder_1'  >" + ActualDescription + "</td>"); // not passed anything
                }
                
                // Only "pass" and "warning" are trimmed before comparing; "done" must have no
                // surrounding spaces.
                if (Status.ToLower().Trim().Equals("pass") || Status.ToLower().Equals("done") || Status.ToLower().Trim().Equals("warning"))
                {

                    oReportWriter.WriteLine(" <td  class ='tdborder_1_Pass' align='center' >" + Status + "</td>");
                    if (ScreenShotOption.ToLower().Trim().Equals("for each step"))
                    {
                        // The link is made from the file path: spaces become %20, and when the
                        // path lies under ReportRootFolder that prefix becomes
                        // WebServerReportsPath, with forward slashes.
                        if (screenshotpath.Contains(" "))
                        {
                            screenshotpath = screenshotpath.Replace(" ", "%20");
                        }
                        if (screenshotpath.Contains(ReportRootFolder))
                        {
                            screenshotpath = screenshotpath.Replace(ReportRootFolder, WebServerReportsPath);
                            screenshotpath = screenshotpath.Replace(@"\", "/");
                        }
                        oReportWriter.WriteLine(" <td class ='tdborder_1'><a class ='tdborder_1' href=" + screenshotpath + ">Refer Screenshot</a></TD>");
                    }
                    else
                    {
                        oReportWriter.WriteLine(" <td class ='tdborder_1' align='center'></td>");
                    }
                }
                else
                {
                    if (ScreenShotOption.ToLower().Trim().Equals("for step failure"))
                    {
                        SaveScreenShot(driver, screenshotpath);
                    }
                    oReportWriter.WriteLine(" <td  class ='tdborder_1_Fail' align='center' >" + Status + "</td>");
                    // On failure the link cell is written whenever a driver exists, whatever the
                    // screenshot option; with no driver the row has only four cells.
                    if (driver != null)
                    {
                        if (screenshotpath.Contains(" "))
                        {
                            screenshotpath = screenshotpath.Replace(" ", "%20");
                        }
                        if (screenshotpath.Contains(ReportRootFolder))
                        {
                            screenshotpath = screenshotpath.Replace(ReportRootFolder, WebServerReportsPath);
                            screenshotpath = screenshotpath.Replace(@"\", "/");
                        }
                        oReportWriter.WriteLine(" <td class ='tdborder_1'><a class ='tdborder_1' href=" + screenshotpath + ">Refer Screenshot</a></TD>");
                    }
                }
                oReportWriter.WriteLine("</tr>");
            }
            catch (Exception)
            {
            }
        }




        /// <summary>
        /// Writes a two-column name/value table of tbl inside the current cell, preceded by its own
        /// style block; the returned string is always empty.
        /// </summary>
        public string CreateTablewithinCell(System.IO.StreamWriter oReportWriter, Dictionary<string, string> tbl)
        {
            string htmReportPath = "";
            string HeaderColor = "#D7DADA";
            try
            {
                oReportWriter.WriteLine("<style>");

                oReportWriter.WriteLine(".subheading3{BORDER-RIGHT: #000000 1px solid;BACKGROUND-COLOR: " + HeaderColor + ";PADDING-RIGHT: 2px;BORDER-TOP: #000000 1px solid;PADDING-LEFT: 2px;FONT-SIZE: 10pt;PADDING-BOTTOM: 0px;BORDER-LEFT: #000000 1px solid;COLOR: #000000;PADDING-TOP: 0px;BORDER-BOTTOM: #000000 1px solid;FONT-FAMILY: Corbel,helvetica, sans-serif;HEIGHT: 8px;}");
                oReportWriter.WriteLine(".tdborder_1{BORDER-RIGHT: #000000 1px solid;PADDING-RIGHT: 2px;BORDER-TOP: #000000 1px solid;PADDING-LEFT: 4px;FONT-SIZE: 11pt;PADDING-BOTTOM: 0px;BORDER-LEFT: #000000 1px solid;COLOR: #000000;PADDING-TOP: 0px;BORDER-BOTTOM: #000000 1px solid;FONT-FAMILY: Corbel, helvetica,  sans-serif;HEIGHT: 10px}");

                oReportWriter.WriteLine("</style>");
                oReportWriter.WriteLine("<table cellSpacing='0' cellPadding='0' border='0' align='center' style='width='34%' margin-left:10px;'>");
                oReportWriter.WriteLine("<tr'> <td class='subheading3' width ='20%' align='center'>Test Parameters Name</td> <td class='subheading3' width ='14%' align='center'>Test Parameters Values</td> </tr>");

                foreach (KeyValuePair<string, string> item in tbl)
                {
                    oReportWriter.WriteLine("<tr>");
                    oReportWriter.WriteLine("<TD class='tdborder_1'  align='center' width ='20%' >" + item.Key.ToString() + "</TD>");
                    oReportWriter.WriteLine("<td class ='tdborder_1' align='center' width ='14%'><b>" + item.Value.ToString() + "</b></td>");
                    oReportWriter.WriteLine("</tr>");
                }
                oReportWriter.WriteLine("</table></body></html>");


            }
            catch (Exception)
            {
            }
            return htmReportPath;
        }




        /// <summary>
        /// Captures the current page as a PNG at ImagePath; a null driver, a driver without
        /// screenshot support or a bad path is swallowed, and no file is written.
        /// </summary>
        public void SaveScreenShot(IWebDriver driver, string ImagePath)
        {
            try
            {
                Screenshot screen = ((ITakesScreenshot)driver).GetScreenshot();
                screen.SaveAsFile(ImagePath, ScreenshotImageFormat.Png);

            }
            catch (Exception)
            {
            }

        }




        /// <summary>
        /// Closes the step table and writes the execution time, machine name and duration, then
        /// closes oReportWriter, so the writer cannot be used after this call.
        /// </summary>
        public void CreateHTMLFooterReport(System.IO.StreamWriter oReportWriter, string StartDateExecution, string EndDateExecution)
        {
            try
            {
                oReportWriter.WriteLine("</table>");


                oReportWriter.WriteLine("<table cellSpacing='0' cellPadding='0' border='0' align='center' style='width:96%;  margin-left:10px;'>");
                oReportWriter.WriteLine("<TR></TR>");
                oReportWriter.WriteLine("<TR>");
                oReportWriter.WriteLine("<TD class='subheading2' align='center'>Execution date & time</TD>");
                oReportWriter.WriteLine("<TD class='subheading2' align='center'>Execution Machine name</TD>");
                oReportWriter.WriteLine("<TD class='subheading2' align='center'>Test run duration</TD>");
                oReportWriter.WriteLine("</TR>");


                oReportWriter.WriteLine("<TR>");
                oReportWriter.WriteLine("<TD class='tdborder_1'  align='center'>" + StartDateExecution + "</TD>");
                oReportWriter.WriteLine("<TD class='tdborder_1'  align='center'>" + Environment.MachineName.ToString() + "</TD>");
                // GetTimeDiffernce parses both strings in en-US format and falls back to
                // "00:00:01" when either fails.
                oReportWriter.WriteLine("<TD class='tdborder_1' align='center' >" + GetTimeDiffernce(StartDateExecution, EndDateExecution) + "</TD>");
                oReportWriter.WriteLine("</table>");
                oReportWriter.WriteLine("<table cellSpacing='0' cellPadding='0' border='0' align='center' style='width:96%;  margin-left:10px;'>");
                oReportWriter.WriteLine("<TR></TR>");
                oReportWriter.WriteLine("<TR>");

                oReportWriter.WriteLine("</TR>");
                oReportWriter.WriteLine("<tr></tr><tr></tr><tr></tr><tr></tr><tr></tr><tr></tr>");
                oReportWriter.WriteLine("</table>");
                oReportWriter.Close();
                oReportWriter.Flush();
            }
            catch (Exception)
            {
            }

        }

        /// <summary>
        /// Closes the row and table that CreateHTMLFooterReportNew leaves open, then closes the
        /// writer, so it belongs after EndTestCase.
        /// </summary>
        public void NewCreateHTMLFooterReport(System.IO.StreamWriter oReportWriter)
        {
            try
            {
                
                oReportWriter.WriteLine("</TR>");
                oReportWriter.WriteLine("<tr></tr><tr></tr><tr></tr><tr></tr><tr></tr><tr></tr>");
                oReportWriter.WriteLine("</table>");
                oReportWriter.Close();
                oReportWriter.Flush();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Reads TempPath + Module + TestID + ".txt", with the parts joined without separators, and
        /// returns its first three '{'-separated parts: "A{B{C" gives [A, B, C]. With fewer parts
        /// the list holds only those found; a missing file gives an empty list.
        /// </summary>
        public List<string> SaveReportAttribute(string TempPath, string Module, string TestID)
        {
            List<string> lstdata = new List<string>();
            if (File.Exists(TempPath + Module + TestID + ".txt"))
            {
                try
                {
                    string value = File.ReadAllText(TempPath + Module + TestID + ".txt");
                    string[] splitvalue = value.Split('{');
                    lstdata.Add(splitvalue[0]);
                    lstdata.Add(splitvalue[1]);
                    lstdata.Add(splitvalue[2]);

                }
                catch (Exception)
                {

                }
            }

            return lstdata;
        }

        /// <summary>
        /// Returns end minus start as hh:mm:ss, or "00:00:01" when either time cannot be parsed;
        /// commas are removed first so long-form en-US text still parses. Start "10:00:00 AM" and
        /// end "11:05:07 AM" give "01:05:07". Only the Hours component is used, so a 25-hour run
        /// shows "01:00:00".
        /// </summary>
        public string GetTimeDiffernce(string StartTime, string EndTime)
        {
            string sTimeStamp_dif = "00:00:01";
            try
            {
                StartTime = StartTime.Replace(",", "");
                EndTime = EndTime.Replace(",", "");
                CultureInfo enUS = new CultureInfo("en-US");
                DateTime dt1 = Convert.ToDateTime(StartTime, enUS);
                DateTime dt2 = Convert.ToDateTime(EndTime, enUS);
                TimeSpan diff = dt2.Subtract(dt1);
                string hour = diff.Hours.ToString();
                // Values below 10 get a leading zero; a negative difference also passes this test,
                // so an end before the start gives text such as "0-1".
                if (Convert.ToInt32(hour) < 10)
                {
                    hour = "0" + hour;
                }
                string minut = diff.Minutes.ToString();
                if (Convert.ToInt32(minut) < 10)
                {
                    minut = "0" + minut;
                }
                string second = diff.Seconds.ToString();
                if (Convert.ToInt32(second) < 10)
                {
                    second = "0" + second;
                }
                sTimeStamp_dif = hour + ":" + minut + ":" + second;

            }
            catch (Exception)
            {

            }

            return sTimeStamp_dif;
        }

        /// <summary>
        /// Kills every running process with that name, given without ".exe"; a process that exits
        /// or refuses in the meantime is skipped.
        /// </summary>
        public void KillObjectInstances(string ProcessName)
        {
            Process[] processes = Process.GetProcessesByName(ProcessName);

            if (processes.Count() != 0)
            {

                foreach (var p in processes)
                {
                    try
                    {
                        p.Kill();
                    }
                    catch
                    {
                    }
                }
            }

            processes = null;
        }

        /// <summary>
        /// Writes the run footer, then closes and disposes the driver; each driver call has its own
        /// catch, so a failed Close still reaches Dispose, and a null driver is tolerated.
        /// </summary>
        public void EndTestCase(System.IO.StreamWriter oReportWriter,int rowno, string StartDateExecution, string EndDateExecution, int iPassStepCount, int iFailStepCount,
          IWebDriver driver, string browser)
        {
            CreateHTMLFooterReportNew(oReportWriter,rowno, StartDateExecution, EndDateExecution, iPassStepCount, iFailStepCount, driver, browser);
            try
            {
                driver.Close();
            }
            catch (Exception)
            {

            }
            try
            {
                driver.Dispose();
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Closes the step table and writes a summary row (start, end, duration, pass and fail
        /// counts, browser with version, row number), then opens a new table and row for
        /// NewCreateHTMLFooterReport to close.
        /// </summary>
        void CreateHTMLFooterReportNew(StreamWriter oReportWriter, int Rowno, string StartDateExecution, string EndDateExecution, int iPassStepCount, int iFailStepCount,
          IWebDriver driver, string browser)
        {
            try
            {
                oReportWriter.WriteLine("</table>");


                oReportWriter.WriteLine("<table cellSpacing='0' cellPadding='0' border='0' align='center' style='width:96%;  margin-left:10px;'>");
                oReportWriter.WriteLine("<TR></TR>");
                oReportWriter.WriteLine("<TR>");
                oReportWriter.WriteLine("<TD class='subheading2' width ='17%' align='middle'><b>Execution Start date & time</b></TD>");
                oReportWriter.WriteLine("<TD class='subheading2' width ='16%' align='middle'><b>Execution End date & time</b></TD>");
                oReportWriter.WriteLine("<TD class='subheading2' width ='12%' align='middle'><b>Test run duration</b></TD>");
                oReportWriter.WriteLine("<TD class='subheading2' width ='12%' align='middle'><b>Pass Steps Count</b></TD>");
                oReportWriter.WriteLine("<TD class='subheading2' width ='12%' align='middle'><b>Fail Steps Count</b></TD>");
                oReportWriter.WriteLine("<TD class='subheading2' width ='15%' align='middle'><b>Browser Version</b></TD>");
                oReportWriter.WriteLine("<TD class='subheading2' width ='12%'align='middle'><b>Row No.#</b></TD>");
                oReportWriter.WriteLine("</TR>");


                oReportWriter.WriteLine("<TR>");
                oReportWriter.WriteLine("<TD class='tdborder_1' vAlign=center  align=middle >" + StartDateExecution + "</TD>");
                oReportWriter.WriteLine("<TD class='tdborder_1' vAlign=center  align=middle >" + EndDateExecution + "</TD>");
                oReportWriter.WriteLine("<TD class='tdborder_1' vAlign=center  align=middle >" + GetTimeDiffernce(StartDateExecution, EndDateExecution) + "</TD>");
                oReportWriter.WriteLine("<TD class='tdborder_1' vAlign=center  align=middle >" + iPassStepCount.ToString() + "</TD>");
                oReportWriter.WriteLine("<TD class='tdborder_1' vAlign=center  align=middle >" + iFailStepCount.ToString() + "</TD>");
                oReportWriter.WriteLine("<TD class='tdborder_1' vAlign=center  align=middle >" + browser + "(" + GetBrowserVersion(driver) + ")</TD>");
                oReportWriter.WriteLine("<TD class='tdborder_1' vAlign=center  align=middle >" + Rowno.ToString() + "</TD>");
                oReportWriter.WriteLine("</TR>");
                oReportWriter.WriteLine("</table>");
                

                oReportWriter.WriteLine("<table cellSpacing='0' cellPadding='0' border='0' align='center' style='width:96%;  margin-left:10px;'>");
                oReportWriter.WriteLine("<TR></TR>");
                oReportWriter.WriteLine("<TR>");

            }
            catch (Exception)
            {
            }

        }

        /// <summary>
        /// Writes the suite summary: the header table, one row per testList entry, then the page
        /// close. It then closes the writer and copies the file to CopyFolder. The same
        /// htmlfileName is returned whether or not the copy worked; File.Copy does not overwrite,
        /// so an existing copy keeps its old content.
        /// </summary>
        public string CreateTestSuiteSummaryReports(string RootFolder, string environment, JObject testList, string CopyFolder, StreamWriter oReportWriter, string htmlfileName)
        {
            CreateTestSuiteSummaryHeader(oReportWriter);
            try
            {
                // Entries are read by the keys "1" to Count, the shape ExecuteTestScriptForCICD
                // produces; an entry missing reportpath, Module, testid, testcasename, status or
                // duration is skipped.
                for (int i = 1; i <= testList.Count; i++)
                {
                    try
                    {
                        // Report paths are stored with '{' in place of each backslash; restoring
                        // them lets the RootFolder prefix match before it is swapped for
                        // WebServerReportsPath and the slashes are turned forward.
                        string htmlloc = testList[i.ToString()]["reportpath"].ToString().Replace(@"{", @"\");
                        if (htmlloc.Contains(RootFolder))
                        {
                            htmlloc = htmlloc.Replace(RootFolder, WebServerReportsPath);
                            htmlloc = htmlloc.Replace(@"\", "/");
                        }
                        // The duration goes into the parameter named FailureReson, which fills the
                        // last column, headed "Test Run Duration";
                        // fn_GetSumofExecutionofallTestScripts later reads that seventh cell.
                        FeedTestCaseStatusinTestSuite(i, testList[i.ToString()]["Module"].ToString(), testList[i.ToString()]["testid"].ToString(), testList[i.ToString()]["testcasename"].ToString(),
                                                         testList[i.ToString()]["status"].ToString(), htmlloc, testList[i.ToString()]["duration"].ToString(), oReportWriter);
                    }
                    catch (Exception)
                    {

                    }
                }
                oReportWriter.WriteLine("</table></body></html>");
                oReportWriter.Close();
            }
            catch (Exception)
            {
            }
            try
            {
                File.Copy(RootFolder + htmlfileName, CopyFolder + htmlfileName);
            }
            catch (Exception)
            {
            }
            return htmlfileName;
        }

        /// <summary>
        /// Sends the suite summary by SMTP with SSL on port 587 to each comma-separated address,
        /// with an HTML body filled from the template and the report attached as
        /// TestSuiteSummary.html. Every failure is swallowed and no mail is sent, including a bad
        /// address, a missing file or a zero test total in the body builder.
        /// </summary>
        public void SendEmail(string username,string password,string Attachedfilelocation, string ReciverEmail, string BrowserType, string Environment,
            string TotalExecutionTime, int TotalPass, int TotalFail,string ReportingHeader)
        {
            try
            {
                string HTMLTemplate = dirpath + @"SeleniumDLL\HTMLReportTemplate.html";

                SmtpClient smtpClient = new SmtpClient();                    
                smtpClient.Host = "smtp.office365.com";
                smtpClient.Port = 587;
                smtpClient.EnableSsl = true;
                smtpClient.UseDefaultCredentials = false;
                smtpClient.Credentials = new NetworkCredential(username, password);
                MailMessage objMail = new MailMessage();
                objMail.From = new MailAddress(username);
                // Addresses are split on commas only; an empty piece, such as one after a trailing
                // comma, makes MailAddress throw and stops the send.
                string[] multipleEmailtoSend = ReciverEmail.Split(',');
                MailAddress[] m = new MailAddress[multipleEmailtoSend.Length];
                for (int M = 0; M < multipleEmailtoSend.Length; M++)
                {
                    m[M] = new MailAddress(multipleEmailtoSend[M]);
                    objMail.To.Add(m[M]);
                }
                objMail.Subject = "Test Suite Execution Report";
                objMail.IsBodyHtml = true;

                string body = ChangeHTMLBodyContent(HTMLTemplate, BrowserType, Environment, TotalExecutionTime, TotalPass, TotalFail,ReportingHeader);
                objMail.Body = body;

                string Attachment_File = Attachedfilelocation;
                string AttachmentFileName = "TestSuiteSummary.html";


                Attachment attachment;
                attachment = new System.Net.Mail.Attachment(Attachment_File);
                attachment.Name = AttachmentFileName;

                objMail.Attachments.Add(attachment);
                smtpClient.Send(objMail);
                objMail.Attachments.Dispose();
                objMail.Dispose();
                smtpClient.Dispose();
                objMail = null; smtpClient = null;
            }
            catch (Exception)
            {

            }
        }

        public JObject SendEmailFromGmail(string SenderEmail, string Password,string RecieverEmailAddress)
        {
            JObject jsonresponse = new JObject();

            MailMessage mail = new MailMessage();
            SmtpClient SmtpServer = new SmtpClient("smtp.gmail.com");

            mail.From = new MailAddress("your mail@gmail.com");
            mail.To.Add("to_mail@gmail.com");
            mail.Subject = "Test Mail - 1";
            mail.Body = "mail with attachment";

            System.Net.Mail.Attachment attachment;
            attachment = new System.Net.Mail.Attachment("c:/textfile.txt");
            mail.Attachments.Add(attachment);

            SmtpServer.Port = 587;
            SmtpServer.Credentials = new System.Net.NetworkCredential("your mail@gmail.com", "your password");
            SmtpServer.EnableSsl = true;

            SmtpServer.Send(mail);
            return jsonresponse;
        }


        /// <summary>
        /// Fills the template by replacing the marker words Change1 to Change9 and ChangeXXX with
        /// the date, the counts, the percentages, browser, environment, time and header. The
        /// percentages use integer division: 2 passes and 1 failure give 66 and 33.
        /// </summary>
        private string ChangeHTMLBodyContent(string HTMLTemplate, string BrowserType, string Environment, string TotalExecutionTime, int Pass, int Fail,string ReportingHeader)
        {
            string executionDate = DateTime.Now.ToString("dd-MMM-yyyy");
            string htmlBody = "";
            int TotalTest = Pass + Fail;
            // With no tests at all the division throws DivideByZeroException, which reaches
            // SendEmail's catch.
            long PassPercentage = (Pass * 100) / TotalTest;
            long FailurePercentage = (Fail * 100) / TotalTest;

            htmlBody = File.ReadAllText(HTMLTemplate);
            htmlBody = htmlBody.Replace("Change7", BrowserType)

                .Replace("Change8", Environment)
                .Replace("Change9", TotalExecutionTime);

            htmlBody = htmlBody.Replace("Change2", Pass.ToString())
                               .Replace("Change3", Fail.ToString())
                               .Replace("Change4", TotalTest.ToString());

            htmlBody = htmlBody.Replace("Change5", PassPercentage.ToString())
                               .Replace("Change6", FailurePercentage.ToString())
                               .Replace("Change1", executionDate)
                               .Replace("ChangeXXX", ReportingHeader);
            return htmlBody;
        }

        /// <summary>
        /// Compares after stripping characters other than letters, digits, '_', ' ' and '-',
        /// lowering the case and trimming. "PASS!" contains "pass", and so does "Passed with
        /// warnings"; an empty subset always matches.
        /// </summary>
        public bool fnMatchSubstringFromString(string set, string subset)
        {
            if ((fnRemoveSpecialCharacters(set).ToLower().Trim()).Contains
                        (fnRemoveSpecialCharacters(subset).ToLower().Trim()))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Writes one summary row of seven cells. The status cell gets the pass style whenever the
        /// status contains "pass" in the loose sense of fnMatchSubstringFromString, and spaces in
        /// the report link become %20. The row is not closed here.
        /// </summary>
        private void FeedTestCaseStatusinTestSuite(int SNo, string Module, string TestCaseID, string Testcasename, string Status, string DYLinkName, string FailureReson, System.IO.StreamWriter oReportWriter)
        {
            try
            {
                oReportWriter.WriteLine("<tr>");
                oReportWriter.WriteLine("<TD class='tdborder_1' width ='4%' align='center' >" + SNo.ToString() + "</TD>");
                oReportWriter.WriteLine("<td class ='tdborder_1' width ='10%' >" + Module + "</td>");
                oReportWriter.WriteLine("<td class ='tdborder_1' width ='10%' >" + TestCaseID + "</td>");
                oReportWriter.WriteLine("<td class ='tdborder_1' width ='36%' >" + Testcasename + "</td>");

                if (fnMatchSubstringFromString(Status, "pass"))
                {
                    oReportWriter.WriteLine(" <td  class ='tdborder_1_Pass' width ='10%'align='center' >" + Status + "</td>");
                }
                else
                {
                    oReportWriter.WriteLine(" <td  class ='tdborder_1_Fail' width ='10%' align='center' >" + Status + "</td>");
                }
               
                if (DYLinkName.Contains(" "))
                {
                    DYLinkName = DYLinkName.Replace(" ", "%20");
                }
                oReportWriter.WriteLine("<td class ='tdborder_1' width ='12%' ><a class ='tdborder_1' href=" + DYLinkName + ">Refer Detailed Report </td>");

                oReportWriter.WriteLine("<td class ='tdborder_1' width ='14%' >" + FailureReson + "</td>");
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Deletes one file; File.Delete does nothing for a missing file, and other errors, such as
        /// a locked file, are swallowed.
        /// </summary>
        public void DeleteFile(string FilePath)
        {
            try
            {
                File.Delete(FilePath);
            }
            catch (Exception)
            {

            }
        }


        /// <summary>
        /// Starts the suite report page: the style classes, the title banner, and the column header
        /// row of a table left open for the FeedTestCaseStatusinTestSuite rows.
        /// </summary>
        private void CreateTestSuiteSummaryHeader(System.IO.StreamWriter oReportWriter)
        {
            try
            {
                string HeaderColorCode = "";
                string SubHeaderColorCode = "";
                string reportheader = "";
                try
                {
                    string configuration = File.ReadAllText(dirpath + @"TestData\Configuration.json");
                    JObject joconfiguration = JObject.Parse(configuration);
                    HeaderColorCode = joconfiguration["HeaderColorCode"].ToString();
                    SubHeaderColorCode = joconfiguration["SubHeaderColorCode"].ToString();
                    // If any of the three keys is missing, the catch resets all three to the
                    // defaults, including values already read.
                    reportheader = joconfiguration["ReportingHeaderName"].ToString();
                }
                catch (Exception)
                {
                    HeaderColorCode = "#1E90FF";
                    SubHeaderColorCode = "#ABB2B9";
                    reportheader = "Automation Studio"; 
                }
                oReportWriter.WriteLine("<html>");
                oReportWriter.WriteLine("<style>");
                //---------------------------Style Sheet Class-----------------------------
                oReportWriter.WriteLine(".subheading1{BORDER-RIGHT: #000000 1px solid;BACKGROUND-COLOR: " + HeaderColorCode + ";PADDING-RIGHT: 4px;BORDER-TOP: #000000 1px solid;PADDING-LEFT: 4px;FONT-SIZE: 13pt;PADDING-BOTTOM: 0px;BORDER-LEFT: #000000 1px solid;COLOR: #FFFFFF;PADDING-TOP: 0px;BORDER-BOTTOM: #000000 1px solid;FONT-FAMILY: Corbel,helvetica, sans-serif;HEIGHT: 10px;}");
                oReportWriter.WriteLine(".subheading2{BORDER-RIGHT: #000000 1px solid;PADDING-RIGHT: 2px;BORDER-TOP: #000000 1px solid;PADDING-LEFT: 2px;FONT-SIZE: 11pt;PADDING-BOTTOM: 0px;BORDER-LEFT: #000000 1px solid;COLOR: #000000;PADDING-TOP: 0px;BORDER-BOTTOM: #000000 1px solid;FONT-FAMILY: Corbel,helvetica, sans-serif;HEIGHT: 10px;BACKGROUND-COLOR: " + SubHeaderColorCode + ";Color: #000000}");
                oReportWriter.WriteLine(".tdborder_1{BORDER-RIGHT: #000000 1px solid;PADDING-RIGHT: 2px;BORDER-TOP: #000000 1px solid;PADDING-LEFT: 4px;FONT-SIZE: 11pt;PADDING-BOTTOM: 0px;BORDER-LEFT: #000000 1px solid;COLOR: #000000;PADDING-TOP: 0px;BORDER-BOTTOM: #000000 1px solid;FONT-FAMILY: Corbel, helvetica,  sans-serif;HEIGHT: 10px}");
                oReportWriter.WriteLine(".tdborder_1_Pass{BORDER-RIGHT: #000000 1px solid;PADDING-RIGHT: 4px;BORDER-TOP: #000000 1px solid;PADDING-LEFT: 4px;FONT-SIZE: 11pt;PADDING-BOTTOM: 0px;BORDER-LEFT: #000000 1px solid;COLOR: #00ff00;PADDING-TOP: 0px;BORDER-BOTTOM: #000000 1px solid;FONT-FAMILY: Corbel,  helvetica, sans-serif;HEIGHT: 10px}");
                oReportWriter.WriteLine(".tdborder_1_Fail{BORDER-RIGHT: #000000 1px solid;PADDING-RIGHT: 4px;BORDER-TOP: #000000 1px solid;PADDING-LEFT: 4px;FONT-SIZE: 11pt;PADDING-BOTTOM: 0px;BORDER-LEFT: #000000 1px solid; COLOR: #ff0000;PADDING-TOP: 0px;BORDER-BOTTOM: #000000 1px solid;FONT-FAMILY: Corbel, helvetica, sans-serif;HEIGHT: 10px}");
                oReportWriter.WriteLine("sup{vertical-align: super;font-size: smaller;}");
                oReportWriter.WriteLine("</style>");

                oReportWriter.WriteLine("<head><title>"+ reportheader + " Test Result</title></head>");
                oReportWriter.WriteLine("<body>");
                oReportWriter.WriteLine("<table cellSpacing='0' cellPadding='0' border='0' align='center' style='width:96%; margin-left:10px;'><td class='subheading1' colspan=5 align=center><p style='font-size:1.8em'><body link='#00ff00'>"+ reportheader + " Test Summary Report</body></td><tr></tr></table>");
                oReportWriter.WriteLine("<table cellSpacing='0' cellPadding='0' border='0' align='center' style='width:96%; margin-left:10px;'>");

                oReportWriter.WriteLine("</table>");
                oReportWriter.WriteLine("<table cellSpacing='0' cellPadding='0' border='0' align='center' style='width:96%; margin-left:10px;'>");
                oReportWriter.WriteLine("<tr></tr>");
                oReportWriter.WriteLine("<tr> <td class='subheading2' width ='4%' align='center'><b>S.no</b></td> <td class='subheading2' width ='10%' align='center'><b>Module Name</b></td> <td class='subheading2'  width ='10%' align='center'><b>TestID</b></td> <td class='subheading2'  width ='36%' align='center'><b>Test Case Name</b></td> <td class='subheading2' width ='10%' align='center'><b>Status</b></td> <td class='subheading2' width ='8%' align='center'><b>Detail Report link</b></td> <td class='subheading2' width ='18%' align='center'><b>Test Run Duration</b></td> </tr>");
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Returns every line of the file except the first; a missing file throws to the caller.
        /// </summary>
        public List<string> GetAllValuefromINIFile(string INIPath)
        {
            List<string> lstvalue = new List<string>();

            string[] totalvalue;
            totalvalue = File.ReadAllLines(INIPath);

            for (int i = 1; i < totalvalue.Length; i++)
            {
                lstvalue.Add(totalvalue[i]);
            }
            return lstvalue;
        }

        /// <summary>
        /// Keeps only ASCII letters, digits, '_', ' ' and '-': "a.b-c!" becomes "ab-c".
        /// </summary>
        public string fnRemoveSpecialCharacters(string str)
        {
            return Regex.Replace(str, @"[^0-9a-zA-Z_ -]+", "", RegexOptions.Compiled);
        }

        /// <summary>
        /// Deletes the folder's files one by one, returning false on the first that cannot be
        /// deleted, then removes the folder with its subfolders. Every other outcome returns true,
        /// including a folder that never existed, because GetFiles then throws into the outer
        /// catch.
        /// </summary>
        public bool DeleteFolder(string FolderNameWithPath)
        {
            try
            {

                DirectoryInfo directory = new DirectoryInfo(FolderNameWithPath);
                foreach (System.IO.FileInfo file in directory.GetFiles())
                {
                    try
                    {
                        file.Delete();
                    }
                    catch (Exception)
                    {

                        return false;
                    }
                }

                try
                {
                    if (Directory.Exists(FolderNameWithPath))
                    {
                        Directory.Delete(FolderNameWithPath, true);

                    }
                }
                catch (Exception)
                {

                }
                // Runs only when the recursive delete left the folder in place; otherwise
                // GetDirectories throws, and the outer catch still returns true.
                foreach (var subdirectory in directory.GetDirectories())
                {
                    try
                    {
                        subdirectory.Delete(true);
                    }
                    catch (Exception) {}
                }
                return true;
            }
            catch (Exception)
            {

            }
            return true;
        }
        /// <summary>
        /// Deletes files whose names contain "_" + partialName + "_", so "QA" matches
        /// "Login_QA_1.html" but not "Login_QA2_1.html". It returns true when the folder exists,
        /// even if nothing matched or a delete failed, and false when the folder is missing.
        /// </summary>
        public bool DeleteselectedFilebaseonPartialName(string FilePath, string partialName)
        {
            try
            {
                partialName = "_" + partialName + "_";
                if (Directory.Exists(FilePath))
                {
                    DirectoryInfo filesCollection = new DirectoryInfo(FilePath);
                    FileInfo[] files = filesCollection.GetFiles("*"+partialName+"*.*");
                    foreach (FileInfo file in files)
                    {
                        string origfilefullname = file.FullName;
                        try
                        {
                            File.Delete(origfilefullname);
                            
                        }
                        catch (Exception)
                        {

                        }
                    }
                    return true;
                }
            }
            catch (Exception)
            {
            }
            return false;
        }


        /// <summary>
        /// Removes the first array entry whose Environment equals envName, ignoring case and
        /// surrounding spaces, and rewrites the file indented. It returns false when no entry
        /// matches or on any failure; an entry without Environment throws and ends the search.
        /// </summary>
        public Boolean RempveEnvfromCommonTestData(string FilePath, string envName)
        {
            JArray JArrayobj = new JArray();
            JArray joCommonData = new JArray();
            JToken joCommondata = null;
            try
            {
                string commontesteDatatxt = File.ReadAllText(FilePath);
                if (commontesteDatatxt.Contains(@"\"))
                {
                    // Text with a backslash may be a stored {"<text>": ""} wrapper, which
                    // PostedText unwraps; any other JSON passes through it unchanged.
                    commontesteDatatxt = GenericClass.PostedText(commontesteDatatxt);
                }
                JArrayobj = JArray.Parse(commontesteDatatxt);

                for (int i = 0; i < JArrayobj.Count; i++)
                {
                    joCommondata = JArrayobj[i];
                    if (joCommondata["Environment"].ToString().ToLower().Trim().Equals(envName.ToLower().Trim()))
                    {
                        JArrayobj[i].Remove();

                        string JsonContent = JsonConvert.SerializeObject(JArrayobj, Newtonsoft.Json.Formatting.Indented);
                        File.WriteAllText(FilePath, JsonContent);
                        return true;
                    }
                }

            }
            catch (Exception)
            {
            }
            return false;
        }


        /// <summary>
        /// Renames the Environment of the first matching entry and rewrites the file; matching
        /// ignores case and surrounding spaces, and newenvName is not checked against the other
        /// entries.
        /// </summary>
        public Boolean RenameEnvfromCommonTestData(string FilePath, string oldenvname,string newenvName)
        {
            JArray JArrayobj = new JArray();
            JArray joCommonData = new JArray();
            JToken joCommondata = null;
            try
            {
                string commontesteDatatxt = File.ReadAllText(FilePath);
                if (commontesteDatatxt.Contains(@"\"))
                {
                    commontesteDatatxt = GenericClass.PostedText(commontesteDatatxt);
                }
                JArrayobj = JArray.Parse(commontesteDatatxt);

                for (int i = 0; i < JArrayobj.Count; i++)
                {
                    joCommondata = JArrayobj[i];
                    if (joCommondata["Environment"].ToString().ToLower().Trim().Equals(oldenvname.ToLower().Trim()))
                    {
                        JArrayobj[i]["Environment"] = newenvName;

                        string JsonContent = JsonConvert.SerializeObject(JArrayobj, Newtonsoft.Json.Formatting.Indented);
                        File.WriteAllText(FilePath, JsonContent);
                        return true;
                    }
                }

            }
            catch (Exception)
            {
            }
            return false;
        }

        /// <summary>
        /// Appends a copy of the first entry matching envName, renamed to the trimmed envCopyName,
        /// and rewrites the file; it returns false when no entry matches or on any failure.
        /// </summary>
        public bool AddEnvironmentCopy(string FilePath, string envName,string envCopyName)
        {
            JArray JArrayobj = new JArray();
            JArray joCommonData = new JArray(); JArray joCommonData1 = new JArray();
            JToken joCommondata = null;
            JToken joCommondatacopy = new JArray();
            bool update = false;
            try
            {
                string commontesteDatatxt = File.ReadAllText(FilePath);
                if (commontesteDatatxt.Contains(@"\"))
                {
                    commontesteDatatxt = GenericClass.PostedText(commontesteDatatxt);
                }
                JArrayobj = JArray.Parse(commontesteDatatxt);
                // The text is parsed twice, so renaming the matched entry in JArrayobj leaves the
                // original in joCommonData untouched; joCommonData is what gets saved, with the
                // renamed copy added at the end.
                joCommonData = JArray.Parse(commontesteDatatxt);

                for (int i = 0; i < JArrayobj.Count; i++)
                {
                    joCommondata = JArrayobj[i];
                    if (joCommondata["Environment"].ToString().ToLower().Trim().Equals(envName.ToLower().Trim()))
                    {
                        joCommondatacopy = JArrayobj[i];
                        joCommondatacopy["Environment"] = envCopyName.Trim();
                        update = true;
                        break;
                    }
                }
                if (update)
                {
                    joCommonData.Add(joCommondatacopy);
                    string JsonContent = JsonConvert.SerializeObject(joCommonData, Newtonsoft.Json.Formatting.Indented);
                    File.WriteAllText(FilePath, JsonContent);
                    return true;
                }

            }
            catch (Exception)
            {
            }
            return false;
        }


        public string fnGetResponceFromServer(string HubMachineName, string Portnumber)
        {
            string strServerResponse = "";
            try
            {
                HttpWebRequest WebRequestObject = (HttpWebRequest)WebRequest.Create("http://" + HubMachineName + ":" + Portnumber + "/grid/console?config=true&configDebug=true#");

                using (HttpWebResponse Response = (HttpWebResponse)WebRequestObject.GetResponse())
                {
                    Encoding encoding = Encoding.GetEncoding(Response.CharacterSet);

                    using (Stream ResponseStream = Response.GetResponseStream())

                    using (StreamReader Reader = new StreamReader(ResponseStream, encoding))
                    {
                        strServerResponse = Reader.ReadToEnd();
                    }
                }
            }
            catch (Exception)
            {

            }
            return strServerResponse;
        }

        /// <summary>
        /// Counts non-overlapping occurrences, ignoring case, from the length lost by removing
        /// them: "abcabc" and "BC" give (6 - 2) / 2 = 2. An empty search string throws in Replace
        /// and returns 0.
        /// </summary>
        public int fnGetSubstringCount(string Givenstring, string findingsubstring)
        {
            int CountResult = 0;
            try
            {
                CountResult = (Givenstring.ToLower().Length - Givenstring.ToLower().Replace(findingsubstring.ToLower(), "").Length) / findingsubstring.Length;
                return CountResult;
            }
            catch (Exception)
            {

                return CountResult;
            }
        }

        /// <summary>
        /// Starts the file as a process without a shell or a window and returns at once, so true
        /// means only that it started; backslashes are turned into the platform separator first.
        /// </summary>
        public bool ExecuteanyFile(string FilePath)
        {
            Process p = new Process();
            try
            {
                p.StartInfo.UseShellExecute = false;
                p.StartInfo.FileName = FilePath.Replace('\\', Path.DirectorySeparatorChar);
                p.StartInfo.CreateNoWindow = true;
                p.Start();

                return true;

            }
            catch (Exception ex)
            {
                string sample = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Resolves HostName and returns the last IPv4 address in the list, or "" when there is
        /// none or the lookup fails.
        /// </summary>
        public string GetIPAddress(string HostName)
        {
            string ipaddress="";
            try
            {
                var host = Dns.GetHostAddresses(HostName);
                foreach (IPAddress ipx in host.Where(ip =>
                                    ip.AddressFamily == AddressFamily.InterNetwork))
                {
                    ipaddress = ipx.ToString();
                }

            }
            catch (Exception)
            {

            }
            return ipaddress;
        }


        /// <summary>
        /// Clears DefaultEnvironment when it names the deleted environment, ignoring case and
        /// spaces, and rewrites the file; it returns false when another environment is the default
        /// or on any failure.
        /// </summary>
        public bool SetConfigurationFileafterDeleteonEnv(string FilePath, string envName)
        {
            JObject joconfiguration = new JObject();
            JArray JArrayobj = new JArray();
            try
            {
                string configContents = File.ReadAllText(FilePath);
                if (configContents.Contains(@"\"))
                {
                    configContents = GenericClass.PostedText(configContents);
                }
                joconfiguration = JObject.Parse(configContents);
                string DefaultEnv = joconfiguration["DefaultEnvironment"].ToString();
                if (DefaultEnv.ToLower().Trim().Equals(envName.ToLower().Trim()))
                {

                    joconfiguration["DefaultEnvironment"] = "";
                    string JsonContent = JsonConvert.SerializeObject(joconfiguration, Newtonsoft.Json.Formatting.Indented);
                    File.WriteAllText(FilePath, JsonContent);
                    return true;
                }
            }
            catch (Exception)
            {
            }
            return false;
        }

        /// <summary>
        /// Works like SetConfigurationFileafterDeleteonEnv but sets DefaultEnvironment to newenv
        /// when it matched the old name.
        /// </summary>
        public bool SetConfigurationFileafterRenameEnv(string FilePath, string envName, string newenv)
        {
            JObject joconfiguration = new JObject();
            JArray JArrayobj = new JArray();
            try
            {
                string configContents = File.ReadAllText(FilePath);
                if (configContents.Contains(@"\"))
                {
                    configContents = GenericClass.PostedText(configContents);
                }
                joconfiguration = JObject.Parse(configContents);
                string DefaultEnv = joconfiguration["DefaultEnvironment"].ToString();
                if (DefaultEnv.ToLower().Trim().Equals(envName.ToLower().Trim()))
                {

                    joconfiguration["DefaultEnvironment"] = newenv;
                    string JsonContent = JsonConvert.SerializeObject(joconfiguration, Newtonsoft.Json.Formatting.Indented);
                    File.WriteAllText(FilePath, JsonContent);
                    return true;
                }
            }
            catch (Exception)
            {
            }
            return false;
        }

        /// <summary>
        /// Starts or extends a test-case report: on the first iteration it writes the page head,
        /// styles and title banner, and on every iteration NewScriptHeaderNew writes that
        /// iteration's tables. Colours and title come from TestData\Configuration.json under
        /// dirpath, with all three set to defaults when any key is missing. It returns false only
        /// if writing fails.
        /// </summary>
        public bool CreateHTMlHeaderNew(string Env,string TestCaseName, string Module,  string testcaseID, int IterationCount, string ReportPath,
           string applicationURL, string Browser, string htmlFilePath, System.IO.StreamWriter oReportWriter)
        {

            try
            {
                if (IterationCount == 0)
                {
                    string HeaderColorCode = "";
                    string SubHeaderColorCode="";
                    string reportheader = "";
                    try
                    {
                        string configuration = File.ReadAllText(dirpath + @"TestData\Configuration.json");
                        JObject joconfiguration = JObject.Parse(configuration);
                        HeaderColorCode = joconfiguration["HeaderColorCode"].ToString();
                        SubHeaderColorCode= joconfiguration["SubHeaderColorCode"].ToString();
                        reportheader = joconfiguration["ReportingHeaderName"].ToString();
                    }
                    catch (Exception)
                    {
                        HeaderColorCode = "#1E90FF";
                        SubHeaderColorCode = "#ABB2B9";
                        reportheader = "Automation Studio";
                    }
                    oReportWriter.WriteLine("<html>");
                    oReportWriter.WriteLine("<style>");
                    //---------------------------Style Sheet Class-----------------------------
                    oReportWriter.WriteLine(".subheading1{BORDER-RIGHT: #000000 1px solid;BACKGROUND-COLOR: " + HeaderColorCode + ";PADDING-RIGHT: 4px;BORDER-TOP: #000000 1px solid;PADDING-LEFT: 4px;FONT-SIZE: 13pt;PADDING-BOTTOM: 0px;BORDER-LEFT: #000000 1px solid;COLOR: #FFFFFF;PADDING-TOP: 0px;BORDER-BOTTOM: #000000 1px solid;FONT-FAMILY: Corbel,helvetica, sans-serif;HEIGHT: 10px;}");
                    oReportWriter.WriteLine(".subheading2{BORDER-RIGHT: #000000 1px solid;PADDING-RIGHT: 2px;BORDER-TOP: #000000 1px solid;PADDING-LEFT: 2px;FONT-SIZE: 11pt;PADDING-BOTTOM: 0px;BORDER-LEFT: #000000 1px solid;COLOR: #000000;PADDING-TOP: 0px;BORDER-BOTTOM: #000000 1px solid;FONT-FAMILY: Corbel,helvetica, sans-serif;HEIGHT: 10px;BACKGROUND-COLOR: " + SubHeaderColorCode + ";Color: #000000}");
                    oReportWriter.WriteLine(".tdborder_1{BORDER-RIGHT: #000000 1px solid;PADDING-RIGHT: 4px;BORDER-TOP: #000000 1px solid;PADDING-LEFT: 4px;FONT-SIZE: 11pt;PADDING-BOTTOM: 0px;BORDER-LEFT: #000000 1px solid;COLOR: #000000;PADDING-TOP: 0px;BORDER-BOTTOM: #000000 1px solid;FONT-FAMILY: Corbel, helvetica,  sans-serif;HEIGHT: 10px}");
                    oReportWriter.WriteLine(".tdborder_1_Pass{BORDER-RIGHT: #000000 1px solid;PADDING-RIGHT: 4px;BORDER-TOP: #000000 1px solid;PADDING-LEFT: 4px;FONT-SIZE: 11pt;PADDING-BOTTOM: 0px;BORDER-LEFT: #000000 1px solid;COLOR: #00ff00;PADDING-TOP: 0px;BORDER-BOTTOM: #000000 1px solid;FONT-FAMILY: Corbel,  helvetica, sans-serif;HEIGHT: 10px}");
                    oReportWriter.WriteLine(".tdborder_1_Fail{BORDER-RIGHT: #000000 1px solid;PADDING-RIGHT: 4px;BORDER-TOP: #000000 1px solid;PADDING-LEFT: 4px;FONT-SIZE: 11pt;PADDING-BOTTOM: 0px;BORDER-LEFT: #000000 1px solid; COLOR: #ff0000;PADDING-TOP: 0px;BORDER-BOTTOM: #000000 1px solid;FONT-FAMILY: Corbel, helvetica, sans-serif;HEIGHT: 10px}");
                    oReportWriter.WriteLine("sup{vertical-align: super;font-size: smaller;}");
                    oReportWriter.WriteLine("</style>");

                    oReportWriter.WriteLine("<head><title>" + reportheader + " Test Result</title></head>");
                    oReportWriter.WriteLine("<body>");
                    oReportWriter.WriteLine("<table cellSpacing='0' cellPadding='0' border='0' align='center' style='width:96%; margin-left:10px;'><td class='subheading1' colspan=5 align=center><p style='font-size:1.8em'><body link='#00ff00'>" + reportheader + " Test Case Report</body></td><tr></tr></table>");

                }

                NewScriptHeaderNew(testcaseID, TestCaseName, Env, IterationCount, applicationURL, Browser, oReportWriter);
                return true;
            }
            catch (Exception)
            {

            }
            return false;
        }



        /// <summary>
        /// Iteration 0 writes the test information table and opens the step table; later iterations
        /// write a "Next Iteration" banner and open a fresh step table. Either way the step column
        /// headers follow, and the table stays open for ReportStepNew rows; a negative count writes
        /// only the headers.
        /// </summary>
        private void NewScriptHeaderNew(string testId, string TestCaseName, string Env, int IteartionCount,
            string strapplicationURL, string BrowserName,System.IO.StreamWriter oReportWriter)
        {
            if (IteartionCount == 0)
            {
                oReportWriter.WriteLine("<table cellSpacing='0' cellPadding='0' border='0' align='center' style='width:96%; margin-left:10px;'>");
                oReportWriter.WriteLine("<tr> <td class='subheading2' width ='5%' align='center'><b>Test ID</b></td> <td class='subheading2'  width ='36%' align='center'><b>Test Case Name</b></td> <td class='subheading2'  width ='36%' align='center'><b>Application URL</b></td> <td class='subheading2' width ='7%' align='center'><b>Environment</b></td> <td class='subheading2' width ='12%' align='center'><b>Execution Machine</b></td> </tr>");
                oReportWriter.WriteLine("<TR> <TD class='tdborder_1'  vAlign=center  align=middle >" + testId + "</TD> <TD class='tdborder_1'  vAlign=center  align=middle >" + TestCaseName + "</TD> <TD class='tdborder_1'  vAlign=center  align=middle >" + strapplicationURL + "</TD> <TD class='tdborder_1'  vAlign=center  align=middle >" + Env + "</TD> <TD class='tdborder_1'  vAlign=center  align=middle >" + Environment.MachineName.ToString() + "</TD>");

                oReportWriter.WriteLine("</table>");
                oReportWriter.WriteLine("<table cellSpacing='0' cellPadding='0' border='0' align='center' style='width:96%; margin-left:10px;'>");
                oReportWriter.WriteLine("<tr></tr>");
            }
            if (IteartionCount > 0)
            {
                oReportWriter.WriteLine("<table cellSpacing='0' cellPadding='0' border='0' align='center' style='width:96%; margin-left:10px;'><td class='subheading2' colspan=5 align=center><p style='font-size:1.4em'><body link='#00ff00'>Next Iteration</body></td><tr></tr></table>");
                oReportWriter.WriteLine("<table cellSpacing='0' cellPadding='0' border='0' align='center' style='width:96%; margin-left:10px;'>");
                oReportWriter.WriteLine("<tr></tr>");
            }

            oReportWriter.WriteLine("<tr> <td class='subheading2' width ='5%' align='center'><b>Steps#</b></td> <td class='subheading2'  width ='36%' align='center'><b>Step Description</b></td> <td class='subheading2'  width ='36%' align='center'><b>Actual Result</b></td> <td class='subheading2' width ='7%' align='center'><b>Status</b></td> <td class='subheading2' width ='12%' align='center'><b>SnapShot</b></td> </tr>");
        }


        /// <summary>
        /// Builds stringLength random capital letters: 26 times a value in [0,1) plus 65 floors to
        /// a code from 65 to 90, 'A' to 'Z'. A zero or negative length gives "".
        /// </summary>
        public string fnGenerateRandomString(int stringLength)
        {
            StringBuilder sb = new StringBuilder();
            Random rnd = new Random();
            for (int i = 0; i < stringLength; i++)
            {
                char ch = Convert.ToChar(Convert.ToInt32(Math.Floor(26 * rnd.NextDouble() + 65)));
                sb.Append(ch);
            }
            return sb.ToString();
        }


        /// <summary>
        /// Takes the text between the first '.' and the next '(': "utility.GetDate(dd,MM)" gives
        /// "GetDate". Without a '.' the result is "".
        /// </summary>
        public string fnGet_UtilityFunctionName(string FunctionNamewithArg)
        {
            string utilityFunctionName = "";
            try
            {
                utilityFunctionName = FunctionNamewithArg.Split('.')[1].Split('(')[0];
            }
            catch (Exception)
            {

                
            }
            return utilityFunctionName;
        }

        /// <summary>
        /// Splits the text after the first '(' into arguments: "f()" gives none, since only ")"
        /// remains, and "f(5)" gives ["5"]. "f(a, b)" gives ["a", " b"], since the pieces are not
        /// trimmed, and with no '(' the list is empty.
        /// </summary>
        public List<string> fnGet_UtilityFunctionArguments(string FunctionNamewithArg)
        {
            List<string> lstarg = new List<string>();
            try
            {
                string arg = FunctionNamewithArg.Split('(')[1];
                if(arg.Length==1)
                {
                    return lstarg;
                }
                if(!arg.Contains(","))
                {
                    lstarg.Add(arg.Split(')')[0]);
                    return lstarg;
                }
                // Every ')' is removed, so an argument cannot itself contain one.
                arg = arg.Replace(")", "");
                string[] lstfromarg = arg.Split(',');
                for (int i = 0; i < lstfromarg.Length; i++)
                {
                    lstarg.Add(lstfromarg[i]);
                }
            }
            catch (Exception)
            {


            }
            return lstarg;
        }

        /// <summary>
        /// Returns the locator keyword that value starts with, matched case-sensitively, or "" if
        /// none matches; no keyword here is a prefix of another, so at most one test matches.
        /// "XPath" with a capital P is not recognised.
        /// </summary>
        public string GetPrefix(string value)
        {
            string prefix = "";
            if (value.StartsWith("Name"))
            {
                prefix = "Name";
            }
            if (value.StartsWith("Id"))
            {
                prefix = "Id";
            }
            if (value.StartsWith("Xpath"))
            {
                prefix = "Xpath";
            }
            if (value.StartsWith("PartialLinkText"))
            {
                prefix = "PartialLinkText";
            }
            if (value.StartsWith("CssSelector"))
            {
                prefix = "CssSelector";
            }
            if (value.StartsWith("TagName"))
            {
                prefix = "TagName";
            }
            if (value.StartsWith("ClassName"))
            {
                prefix = "ClassName";
            }
            if (value.StartsWith("LinkText"))
            {
                prefix = "LinkText";
            }
            return prefix;
        }

        /// <summary>
        /// Returns the local time as ddMMyyyyHHmmss, which is unique only to the second: two calls
        /// within one second give the same key.
        /// </summary>
        public string GetUniqueKey()
        {
            string Uniquekey = "";
            try
            {
                Uniquekey = DateTime.Now.ToString("ddMMyyyyHHmmss").ToString();
            }
            catch (Exception)
            {


            }
            return Uniquekey;
        }

        /// <summary>
        /// Holds one suite row (module, test id, name, status, report location and run duration),
        /// the same fields the suite summary rows show.
        /// </summary>
        public class TestSuiteList
        {

            public string Module { get; set; }
            public string TestID { get; set; }
            public string TestCaseName { get; set; }
            public string Status { get; set; }
            public string HTMLLoc { get; set; }
            public string RunDuration { get; set; }
        }

        //this function controls that which property would be choosen from locator
        public IWebElement generateElementStatement(IWebDriver driver, string Locator, string LocatorProperty)
        {
            // Finds the element by the named locator kind and returns it, or null for an unknown
            // kind without searching.
            IWebElement element = null;

            // The locator name is lowered and stripped of spaces, so "Partial Link Text" and
            // "xpath" both work. FindElement throws when nothing matches, and
            // ExecuteTestSctiptBasedonLine relies on that exception to try an alternative locator.
            switch (Locator.ToLower().Trim().Replace(" ", ""))
            {
                case "name":
                    element = driver.FindElement(By.Name(LocatorProperty));
                    break;

                case "classname":
                    element = driver.FindElement(By.ClassName(LocatorProperty));
                    break;

                case "cssselector":
                    element = driver.FindElement(By.CssSelector(LocatorProperty));
                    break;

                case "id":
                    element = driver.FindElement(By.Id(LocatorProperty));
                    break;

                case "linktext":
                    element = driver.FindElement(By.LinkText(LocatorProperty));
                    break;

                case "partiallinktext":
                    element = driver.FindElement(By.PartialLinkText(LocatorProperty));
                    break;

                case "xpath":
                    element = driver.FindElement(By.XPath(LocatorProperty));
                    break;

                case "tagname":
                    element = driver.FindElement(By.TagName(LocatorProperty));
                    break;

                default:
                    break;
            }
            return element;
        }

        //this function controls that which property would be choosen from locator
        public By generateTagName(string Locator, string LocatorProperty)
        {
            // Builds the same By as generateElementStatement without searching the page; it is
            // null for an unknown locator name or when the By factory rejects the property, for
            // example a null value.
            By TagName = null;
            try
            {
                switch (Locator.ToLower().Trim().Replace(" ", ""))
            {
                case "name":
                    TagName = By.Name(LocatorProperty);
                    break;

                case "classname":
                    TagName = By.ClassName(LocatorProperty);
                    break;

                case "cssselector":
                    TagName = By.CssSelector(LocatorProperty);
                    break;

                case "id":
                    TagName = By.Id(LocatorProperty);
                    break;

                case "linktext":
                    TagName = By.LinkText(LocatorProperty);
                    break;

                case "partiallinktext":
                    TagName = By.PartialLinkText(LocatorProperty);
                    break;

                case "xpath":
                    TagName = By.XPath(LocatorProperty);
                    break;

                case "tagname":
                    TagName = By.TagName(LocatorProperty);
                    break;

                default:
                    break;
            }
            }
            catch (Exception)
            {

            }
            return TagName;

        }




        //this function controls call the specified action from the keyword class and perform that
        public void CallingKeyword1(string TestScriptMethod, IWebDriver driver, IWebElement element, By LocatorName, string AppValue)
        {
            // Invokes the named KeyWordClass method with no arguments; a missing method, or one
            // that needs arguments, is swallowed.
            try
            {
                KeyWordClass oKeywordClass = new KeyWordClass();
                Type type = typeof(KeyWordClass);
                MethodInfo Method = type.GetMethod(TestScriptMethod);
                Method.Invoke(oKeywordClass, null);
            }
            catch (Exception)
            {

            }
        }

        //this function controls call the specified action from the keyword class and perform that
        public JObject CallingKeyword(string methodName, IWebDriver driver, IWebElement element, By Locator, string AppValue)
        {
            // Finds the public KeyWordClass method by exact, case-sensitive name and invokes it
            // with (driver, element, Locator, AppValue). The keyword must return a JObject with
            // status, SelError and dictTestParameters, and optionally message, which
            // ExecuteTestSctiptBasedonLine reads.
            JObject errorobj = new JObject();

            try
            {
                KeyWordClass oKeywordClass = new KeyWordClass();
                Type keyword = typeof(KeyWordClass);
                MethodInfo Method = keyword.GetMethod(methodName);
                errorobj = (JObject)Method.Invoke(oKeywordClass, new object[] { driver, element, Locator, AppValue });

            }
            catch (Exception ex)
            {
                // Any failure, such as a missing method (a null Method) or an exception inside the
                // keyword, becomes a Fail result of the same shape. An exception inside the
                // keyword arrives wrapped in TargetInvocationException, so ex.Message is the
                // wrapper's generic text.
                errorobj["SelError"] = "Method '" + methodName +"' has unexpected error "+ ex.Message;
                errorobj["status"] = "Fail";
                errorobj["dictTestParameters"] = new JObject();
            }
            return errorobj;

        }

        /// <summary>
        /// Tells whether KeyWordClass has a public method with this exact name; overloaded names
        /// make GetMethod throw, which also returns false, so such a name is treated as a custom
        /// function.
        /// </summary>
        public bool CheckKeywordinKeywordClass(string methodName)
        {
            JObject errorobj = new JObject();

            try
            {
                Type type = typeof(KeyWordClass);

                bool check = type.GetMethod(methodName) != null;
                if (check)
                {
                    return true;
                }
                return false;

            }
            catch (Exception)
            {
                return false;
            }
        }

        //this function will be used to convert the testdata linked with c. and t. with its value
        public string EvaluteTestDataExpression(string Input, JToken CommonTestData, JToken Testdata, int Iteration, string screenshotOption,
            string CusStepDescrition, string TestReportFolder, StreamWriter oReportWriter, int iFailStepCount, int iPassStepCount,int TotalFailStepCount, int HTMLStepCounter, IWebDriver driver, Dictionary<string, string> ReportParam,
            Dictionary<string, string> sessionvariableList,string sessionvariable)
        {
            // Evaluates a step value made of '+'-joined parts. "c.X" reads column X of the common
            // data, "t.X" reads column X of the current iteration's row, "utility.f(a)" calls a
            // Utility method, "session.x" reads or captures a session value, and other parts stay
            // literal. A missing c. or t. column writes a Fail row and returns
            // "testdatacolumnisnotfound", which the caller checks.
            GenericClass ctgeneric = new GenericClass();
            string Evalvalue = "";
            List<string> lstsplitdimension = new List<string>();
            if (Input.Contains("+"))
            {
                // With "c.Url+/login" the parts are "c.Url" and "/login". Every '+' splits and
                // parts are not trimmed, so " t.Name" after a space is literal text, and "c.Url "
                // looks up a column whose name ends in a space.
                lstsplitdimension = Input.Split('+').ToList();
            }
            else
            {
                lstsplitdimension.Add(Input);
            }

            for (int i = 0; i < lstsplitdimension.Count; i++)
            {
                string value = lstsplitdimension[i];
                if (value.ToLower().StartsWith("c."))
                {
                    try
                    {
                        // Substring(2) drops the prefix in either case, since the test above
                        // lowered only a copy: "C.Url" reads column "Url".
                        value = CommonTestData[value.Substring(2)].ToString();
                    }
                    catch (Exception)
                    {
                        ReportStepNew(screenshotOption, HTMLStepCounter.ToString(), Iteration.ToString(), CusStepDescrition,
                                                  "Column '" + value.Substring(2) + "' does not exist in Common test Data.", "Fail", TestReportFolder, oReportWriter, driver,ReportParam);
                        return "testdatacolumnisnotfound";
                    }
                }
                else if (value.ToLower().StartsWith("t."))
                {
                    try
                    {
                        // Test data rows are keyed from "1", so the zero-based Iteration 0 reads
                        // row "1".
                        value = Testdata[(Iteration + 1).ToString()][value.Substring(2)].ToString();
                    }
                    catch (Exception)
                    {
                        ctgeneric.ReportStepNew(screenshotOption, HTMLStepCounter.ToString(), Iteration.ToString(), CusStepDescrition,
                            "Column header '" + value.Substring(2) + "' does not exist in test Data.Please update test data.", "Fail", TestReportFolder, oReportWriter, driver,ReportParam);
                        return "testdatacolumnisnotfound";
                    }
                }
                else if (value.ToLower().StartsWith("utility."))
                {

                    string testfunction = ctgeneric.fnGet_UtilityFunctionName(value);
                    List<string> argument = ctgeneric.fnGet_UtilityFunctionArguments(value);
                    JObject status = CallingUtility(testfunction, argument.ToArray());
                    try
                    {
                        string checkstatus = status["status"].ToString();
                        if (checkstatus == "Pass")
                        {
                            value = status["message"].ToString();
                        }
                        else
                        {
                            value = "";
                        }
                    }
                    catch (Exception)
                    {

                        value = "";
                    }


                }
                else if (value.ToLower().StartsWith("session."))
                {
                    // The whole part is lowered, so session names ignore case: "session.OrderId"
                    // uses key "orderid".
                    value = value.ToLower().Replace("session.", "");
                    try
                    {
                        // The first reference to a name captures sessionvariable, the message of
                        // the last keyword run, and later references reuse it. If step 3 returns
                        // "12345" and step 4 uses "session.orderid", every later "session.orderid"
                        // also gives "12345".
                        if (!sessionvariableList.ContainsKey(value))
                        {
                            sessionvariableList.Add(value, sessionvariable);
                        }
                        value = sessionvariableList[value];
                    }
                    catch (Exception)
                    {


                    }
                }

                Evalvalue += value;
            }
            return Evalvalue;
        }

        //this function will be used to call the utility already present in the utility class with passed arugment
        public JObject CallingUtility(string HelpFunctionName, string[] argument)
        {

            // Invokes the named Utility method by reflection with 0 to 3 string arguments. Four or
            // more invoke nothing and return an empty object with no status, which the callers
            // read as a non-Pass result. A missing method or a wrong argument count returns status
            // Fail with a fixed message.
            JObject errorobj = new JObject();

            try
            {
                Utility objUtility = new Utility();
                if (argument.Length == 0)
                {
                    errorobj = (JObject)typeof(Utility).GetMethod(HelpFunctionName).Invoke(objUtility, null);
                    
                }
                else if (argument.Length == 1)
                {
                    errorobj = (JObject)typeof(Utility).GetMethod(HelpFunctionName).Invoke(objUtility, new string[] { argument[0] });

                }
                else if (argument.Length == 2)
                {
                    errorobj = (JObject)typeof(Utility).GetMethod(HelpFunctionName).Invoke(objUtility, new string[] { argument[0], argument[1] });

                }
                else if (argument.Length == 3)
                {
                    errorobj = (JObject)typeof(Utility).GetMethod(HelpFunctionName).Invoke(objUtility, new string[] { argument[0], argument[1], argument[2] });

                }
            }
            catch (Exception)
            {
                errorobj["status"] = "Fail";
                errorobj["message"] = "Please pass the correct utility function with correct argument.";
            }
            return errorobj;

        }

        //this function will evaluate the locatotproperty with testdata, utulity and OR
        public string EvaluteORExpression(string Locator, string Input, JToken OR, JToken CommonData, JToken TestData, int Iteration, Dictionary<string, string> sessionvariableList)
        {

            // Resolves a locator property: an object-repository entry under [Locator][Input] that
            // is not a "||" redirect replaces Input, and the result is then evaluated part by part
            // like EvaluteTestDataExpression. Here a missing c. or t. column throws to the caller
            // instead of being reported, and a session name never seen before stays as its lowered
            // name.
            string OrValue = "";
            try
            {
                OrValue = OR[Locator][Input].ToString();
            }
            catch (Exception)
            {


            }
            // Entries of the form "Locator||Property" are redirects followed by
            // fn_GetUpdatedLocatorProperty, so they are not used as the property here; an empty
            // entry also keeps Input.
            if (OrValue.Trim() != "" && !OrValue.Contains("||"))
            {
                Input = OrValue;
            }

            string Evalvalue = "";
            List<string> lstsplitdimension = new List<string>();
            if (Input.Contains("+"))
            {
                lstsplitdimension = Input.Split('+').ToList();
            }
            else
            {
                lstsplitdimension.Add(Input);
            }

            for (int i = 0; i < lstsplitdimension.Count; i++)
            {

                string value = lstsplitdimension[i];
                if (value.ToLower().StartsWith("c."))
                {
                    value = CommonData[value.Substring(2)].ToString();
                }
                else if (value.ToLower().StartsWith("t."))
                {
                    value = TestData[(Iteration + 1).ToString()][value.Substring(2)].ToString();
                }
                else if (value.ToLower().StartsWith("utility."))
                {
                    string testfunction = fnGet_UtilityFunctionName(value);
                    List<string> argument = fnGet_UtilityFunctionArguments(value);
                    JObject status = CallingUtility(testfunction, argument.ToArray());
                    // Casting a missing status gives null, which is not "Pass", so a failed or
                    // empty utility result becomes "".
                    value = (string)status["status"] == "Pass" ? status["message"].ToString() : "";
                }
                else if (value.ToLower().StartsWith("session."))
                {
                    value = value.ToLower().Replace("session.", "");
                    try
                    {
                        value = sessionvariableList[value];
                    }
                    catch (Exception)
                    {
                        
                    }
                }
                

                Evalvalue += value;
            }
            return Evalvalue;
        }

        /// <summary>
        /// For "OR.LoginButton" it drops the first three characters and reads
        /// CustomORItem["LoginButton"], an array whose element 0 holds a "Primary" object. The last
        /// property of that object gives the locator (its name) and the locatorproperty (its
        /// value); any missing piece leaves both as "".
        /// </summary>
        public JObject EvalueLogicalORValue(string LogicalName, JObject CustomORItem)
        {
            JObject getDataFromOR = new JObject();
            getDataFromOR.Add("locator", "");
            getDataFromOR.Add("locatorproperty", "");
            try
            {
                string flogicalname = LogicalName.Substring(3);

                 JArray Logicaldatalist = JArray.Parse(CustomORItem[flogicalname].ToString());

               JObject datalist = JObject.Parse(Logicaldatalist[0]["Primary"].ToString());
                foreach (JProperty jProperty in datalist.Properties())
                {
                    getDataFromOR["locator"] = jProperty.Name;
                    getDataFromOR["locatorproperty"] = jProperty.Value;
                }


            }
            catch (Exception)
            {


            }
            return getDataFromOR;
        }
        /// <summary>
        /// Uses the same lookup as EvalueLogicalORValue but reads element 1's "Secondary" object,
        /// the fallback tried after the primary locator fails.
        /// </summary>
        public JObject EvalueLogicalORValueSecondary(string LogicalName, JObject CustomORItem)
        {
            JObject getDataFromOR = new JObject();
            getDataFromOR.Add("locator", "");
            getDataFromOR.Add("locatorproperty", "");
            try
            {
                string flogicalname = LogicalName.Substring(3);

                JArray Logicaldatalist = JArray.Parse(CustomORItem[flogicalname].ToString());

                JObject datalist = JObject.Parse(Logicaldatalist[1]["Secondary"].ToString());
                foreach (JProperty jProperty in datalist.Properties())
                {
                    getDataFromOR["locator"] = jProperty.Name;
                    getDataFromOR["locatorproperty"] = jProperty.Value;
                }


            }
            catch (Exception)
            {


            }
            return getDataFromOR;
        }

        /// <summary>
        /// Reads TestCaseData\Env\Module.json under DatasheetPath and returns the first element of
        /// the array stored under testID. It returns an empty array when the file is missing, when
        /// the path would leave TestCaseData, or when testID is absent.
        /// </summary>
        public JToken AS_TestIterationCoint(string DatasheetPath, string Env, string Module, string testID)
        {
            JArray Joobj = new JArray();
            JToken joDimension = new JArray();
            try
            {
                string filename = EnsureInsideFolder(DatasheetPath + @"\TestCaseData\", DatasheetPath + @"\TestCaseData\" + Env + @"\" + Module + ".json");
                if (!File.Exists(filename))
                {
                    return Joobj;
                }
                string testdatacontent = File.ReadAllText(filename);
                if (testdatacontent.Contains(@"\"))
                {
                    testdatacontent = GenericClass.PostedText(testdatacontent);
                }
                JObject sMasterTestdata = JObject.Parse(testdatacontent);
                // A missing testID makes the cast give null, so Joobj[0] throws and the empty
                // default array is returned.
                Joobj = (JArray)sMasterTestdata[testID];
                joDimension = Joobj[0];
            }
            catch (Exception)
            {
            }
            return joDimension;
        }

        /// <summary>
        /// Returns the first element of the JSON array in FilePath, unwrapping a {"&lt;text&gt;":
        /// ""} wrapper first; an empty array, non-array content or a missing file yields an empty
        /// JArray.
        /// </summary>
        public JToken AS_GetJsonArray(string FilePath)
        {
            JArray Joobj = new JArray();
            JToken joDimension = new JArray();

            try
            {
                string testdatacontent = File.ReadAllText(FilePath);
                if (testdatacontent.Contains(@"\"))
                {
                    testdatacontent = GenericClass.PostedText(testdatacontent);
                }
                Joobj = JArray.Parse(testdatacontent);
                joDimension = Joobj[0];

            }
            catch (Exception)
            {

            }
            return joDimension;
        }

        /// <summary>
        /// Returns the first entry whose Environment equals ENV, ignoring case but not surrounding
        /// spaces, unlike the rename and remove methods; with no match or any failure an empty
        /// JArray comes back.
        /// </summary>
        public JToken AS_GetCommonTestDataArray(string FilePath,string ENV)
        {
            JArray Joobj = new JArray();
            JToken joDimension = new JArray();

            try
            {
                string testdatacontent = File.ReadAllText(FilePath);
                if (testdatacontent.Contains(@"\"))
                {
                    testdatacontent = GenericClass.PostedText(testdatacontent);
                }
                Joobj = JArray.Parse(testdatacontent);
                int count = Joobj.Count();
                for (int i = 0; i < count; i++)
                {
                    // An entry without Environment throws here, which ends the search with the
                    // empty default even if a later entry would match.
                    if(Joobj[i]["Environment"].ToString().ToLower().Equals(ENV.ToLower()))
                    {
                        joDimension = Joobj[i];
                        return joDimension;
                    }

                }

            }
            catch (Exception)
            {

            }
            return joDimension;
        }

        /// <summary>
        /// Copies the files directly inside sourcepath to DestinationPath, overwriting, and creates
        /// the destination if needed; subfolders are not copied. It returns false for a missing
        /// source or any failure, and a failure partway leaves the files copied so far.
        /// </summary>
        public bool CopyFileandFolder(string sourcepath, string DestinationPath)
        {            
            if (Directory.Exists(sourcepath))
            {
                if (!Directory.Exists(DestinationPath))
                {
                    try
                    {
                        Directory.CreateDirectory(DestinationPath);
                    }
                    catch (Exception)
                    {

                        return false;
                    }
                }
                try
                {
                    string[] files = Directory.GetFiles(sourcepath);
                    foreach (string file in files)
                    {
                        string name = Path.GetFileName(file);
                        string dest = Path.Combine(DestinationPath, name);
                        File.Copy(file, dest, true);
                    }
                    return true;
                }
                catch (Exception)
                {

                }
            }
            
            return false;
        }

        /// <summary>
        /// Moves the folder to the new path; it returns false when the source is missing or the
        /// move fails, for example because the destination exists.
        /// </summary>
        public bool RenameFolder(string sourceFolder, string DestinationFolder)
        {
            if (Directory.Exists(sourceFolder))
            {
                try
                {
                    Directory.Move(sourceFolder, DestinationFolder);
                    return true;
                }
                catch (Exception)
                {

                }
                return false;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Renames files whose names contain "_" + partialName + "_": with "QA" and "UAT",
        /// "Login_QA_1.html" becomes "Login_UAT_1.html". FilePath is joined without a separator, so
        /// it must end with one. It returns true whenever the folder exists, even if some moves
        /// failed.
        /// </summary>
        public bool RenameFilebaseonPartialName(string FilePath, string partialName, string NewName)
        {
            try
            {
                partialName = "_" + partialName + "_";
                if (Directory.Exists(FilePath))
                {
                    DirectoryInfo filesCollection = new DirectoryInfo(FilePath);
                    FileInfo[] files = filesCollection.GetFiles("*"+partialName+"*.*");
                    foreach (FileInfo file in files)
                    {
                        string origfilefullname = file.FullName;
                        string origfilename = file.Name;
                        string newname = origfilename.Replace(partialName, "_" + NewName + "_");
                        try
                        {
                            File.Move(origfilefullname, FilePath + newname);
                        }
                        catch (Exception)
                        {

                        }
                    }
                    return true;
                }
            }
            catch (Exception)
            {
            }
            return false;
        }

        /// <summary>
        /// Returns the name of the most recently written file, or "" for an empty or missing
        /// folder.
        /// </summary>
        public string GetLatestFilefromFolder(string FolderPath)
        {
            string FileName = "";
            try
            {
                var directory = new DirectoryInfo(FolderPath);
                var myFile = directory.GetFiles()
                             .OrderByDescending(p => p.LastWriteTimeUtc).ToArray();
                FileName = myFile[0].Name.ToString();
            }
            catch (Exception)
            {

            }
            return FileName;
        }


        /// <summary>
        /// Rewrites JSON text with plain string replacements. It removes line breaks and turns a
        /// space after or before a single quote into '+', so "'a' 'b'" becomes "'a'+'b'". It drops
        /// spaces after '":' and '{' and before '}', turns every '":{"' into '[', and deletes
        /// '":""}}}}'.
        /// </summary>
        public string UpdateJsonContentinCorrectFormat(string JsonContent)
        {
            string contentToReturn = JsonContent;
            contentToReturn = contentToReturn.Replace(Environment.NewLine, "");
            contentToReturn = contentToReturn.Replace("' ", "'+");
            contentToReturn = contentToReturn.Replace(" '", "+'");
            // Replace does not rescan its own output, so the loop repeats until no match remains:
            // '":  x' with two spaces becomes '": x' and then '":x'.
            while (contentToReturn.Contains("\": "))
            {
                contentToReturn = contentToReturn.Replace("\": ", "\":");
            }
            while (contentToReturn.Contains("{ "))
            {
                contentToReturn = contentToReturn.Replace("{ ", "{");
            }
            contentToReturn = contentToReturn.Replace("\":{\"", "[");
            while (contentToReturn.Contains(" }"))
            {
                contentToReturn = contentToReturn.Replace(" }", "}");
            }
            contentToReturn = contentToReturn.Replace("\":\"\"}}}}", "");
            

            return contentToReturn;
        }
        /// <summary>
        /// Normalises text like UpdateJsonContentinCorrectFormat and deletes '":""}}'. It replaces
        /// '":{"' with '[' only in the text between one locatorproperty value and the next, split
        /// at ',"value', and only in pieces that do not mention exitIfFail.
        /// </summary>
        public string UpdateJsonContentforTestScripts(string JsonContent)
        {
            string contentToReturn = JsonContent;
            contentToReturn = contentToReturn.Replace(Environment.NewLine, "");
            contentToReturn = contentToReturn.Replace("' ", "'+");
            contentToReturn = contentToReturn.Replace(" '", "+'");
            while (contentToReturn.Contains("\": "))
            {
                contentToReturn = contentToReturn.Replace("\": ", "\":");
            }
            while (contentToReturn.Contains("{ "))
            {
                contentToReturn = contentToReturn.Replace("{ ", "{");
            }
            while (contentToReturn.Contains(" }"))
            {
                contentToReturn = contentToReturn.Replace(" }", "}");
            }
            contentToReturn = contentToReturn.Replace("\":\"\"}}", "");

            string checklocatorpropertyName = "locatorproperty\":\"";
            string[] lstlocatorpropertyName = contentToReturn.Split(new[] { checklocatorpropertyName }, StringSplitOptions.None);

            for (int j = 0; j < lstlocatorpropertyName.Length; j++)
            {
                try
                {
                    string checkvaluename = ",\"value";
                    if(lstlocatorpropertyName[j].Contains(checkvaluename))
                    {
                        string[] value = lstlocatorpropertyName[j].Split(new[] { checkvaluename }, StringSplitOptions.None);
                        for (int k = 0; k < value.Length; k++)
                        {
                            string checkvalue = value[k];
                            string checkedvalue = "\":{\"";
                            if(checkvalue.Contains(checkedvalue) && !checkvalue.Contains("exitIfFail"))
                            {
                                checkvalue = checkvalue.Replace(checkedvalue, "[");
                                // The changed piece is put back with a Replace over the whole
                                // content, so identical text elsewhere changes too.
                                contentToReturn= contentToReturn.Replace(value[k], checkvalue);
                            }
                        }

                    }
                    
                    
                }
                catch (Exception)
                {
                }
            }
            return  contentToReturn;
        }
        /// <summary>
        /// Normalises like UpdateJsonContentforTestScripts, then for each ',"locatorproperty":'
        /// value that starts with a quote takes the text up to the first '"}' and turns its '":{"'
        /// sequences into '['.
        /// </summary>
        public string UpdateJsonContentforOR(string JsonContent)
        {
            string contentToReturn = JsonContent;
            contentToReturn = contentToReturn.Replace(Environment.NewLine, "");
            contentToReturn = contentToReturn.Replace("' ", "'+");
            contentToReturn = contentToReturn.Replace(" '", "+'");
            while (contentToReturn.Contains("\": "))
            {
                contentToReturn = contentToReturn.Replace("\": ", "\":");
            }
            while (contentToReturn.Contains("{ "))
            {
                contentToReturn = contentToReturn.Replace("{ ", "{");
            }
            while (contentToReturn.Contains(" }"))
            {
                contentToReturn = contentToReturn.Replace(" }", "}");
            }
            contentToReturn = contentToReturn.Replace("\":\"\"}}", "");
            
            string checklocatorpropertyName = ",\"locatorproperty\":";
            string[] lstlocatorpropertyName = contentToReturn.Split(new[] { checklocatorpropertyName }, StringSplitOptions.None);

            for (int j = 0; j < lstlocatorpropertyName.Length; j++)
            {
                try
                {
                    string checkvalueavailable = "\"}";
                    string originalvalue = lstlocatorpropertyName[j].Split(new[] { checkvalueavailable }, StringSplitOptions.None)[0];
                    if(originalvalue.StartsWith("\""))
                    {
                        string checkvalue = "\":{\"";
                        string checkedvalue = originalvalue;
                        checkedvalue = checkedvalue.Replace(checkvalue, "[");
                        contentToReturn= contentToReturn.Replace(originalvalue, checkedvalue);
                    }
                }
                catch (Exception)
                {
                }
            }
            return contentToReturn;
        }

        /// <summary>
        /// Normalises like the methods above, then turns '":{"' into '[' within the first oldValue
        /// text (up to '","newName') and the first newValue text (up to '"}'). Finally it deletes
        /// '}":""}}}' and every remaining '":""'; only the first occurrence of each field is
        /// handled.
        /// </summary>
        public string stringForLocatorProperty(string JsonContent)
        {
            string contentToReturn = JsonContent;
            contentToReturn = contentToReturn.Replace(Environment.NewLine, "");
            contentToReturn = contentToReturn.Replace("' ", "'+");
            contentToReturn = contentToReturn.Replace(" '", "+'");
            while (contentToReturn.Contains("\": "))
            {
                contentToReturn = contentToReturn.Replace("\": ", "\":");
            }
            while (contentToReturn.Contains("{ "))
            {
                contentToReturn = contentToReturn.Replace("{ ", "{");
            }
            while (contentToReturn.Contains(" }"))
            {
                contentToReturn = contentToReturn.Replace(" }", "}");
            }


            string checklocatorpropertyName = ",\"oldValue\":";
            string checknewname = "\",\"newName";
            try
            {
                string[] lstlocatorpropertyName = contentToReturn.Split(new[] { checklocatorpropertyName }, StringSplitOptions.None);

               string value= lstlocatorpropertyName[1].Split(new[] { checknewname }, StringSplitOptions.None)[0];
                string checkvalue = "\":{\"";
                if (value.Contains(checkvalue))
                {
                    string newvalue = value.Replace(checkvalue, "[");
                    contentToReturn= contentToReturn.Replace(value, newvalue);
                }
            }
            catch (Exception)
            {
            }
            checklocatorpropertyName = "\"newValue\":\"";
            checknewname = "\"}";
            try
            {
                string[] lstlocatorpropertyName = contentToReturn.Split(new[] { checklocatorpropertyName }, StringSplitOptions.None);

                string value = lstlocatorpropertyName[1].Split(new[] { checknewname }, StringSplitOptions.None)[0];
                string checkvalue = "\":{\"";
                if (value.Contains(checkvalue))
                {
                    string newvalue = value.Replace(checkvalue, "[");
                    contentToReturn = contentToReturn.Replace(value, newvalue);
                }
            }
            catch (Exception)
            {
            }
            contentToReturn = contentToReturn.Replace("}\":\"\"}}}", "");
            checklocatorpropertyName = "\":\"\"";
            if(contentToReturn.Contains(checklocatorpropertyName))
            {
                contentToReturn = contentToReturn.Replace(checklocatorpropertyName, "");
            }
            return contentToReturn;
        }

        public IWebDriver OpenBrowser(string RunAt, string browser,string HubMachine, string PortNumber)
        {
            IWebDriver driver = null;
            bool isGrid = false;

            if (RunAt.Trim().ToLower().Equals("selenium grid"))
            {
                isGrid = true;
            }
            string nodeurl = HubMachine + ":" + PortNumber;

           
            try
            {
                switch (browser.Trim().ToLower())
                {
                    case "firefox":
                        FirefoxOptions firefoxoptions = new FirefoxOptions();
                        FirefoxProfile profile = new FirefoxProfile();
                        firefoxoptions.Profile = profile;
                              
                        var service = FirefoxDriverService.CreateDefaultService(ThirdPartyExe);
                        if (isGrid)
                        {
                            driver = new RemoteWebDriver(new Uri("http://" + nodeurl + "/wd/hub"), firefoxoptions);
                        }
                        else
                        {
                            driver = new FirefoxDriver(ThirdPartyExe, firefoxoptions);

                        }
                        break;
                    case "chrome":
                    case "googlechrome":

                        ChromeOptions co = new ChromeOptions();
                        co.AddArgument("no-sandbox");
                        Thread.Sleep(2000);
                        if (isGrid)
                        {
                            // The grid Chrome session allows three minutes per command.
                            driver = new RemoteWebDriver(new Uri("http://" + nodeurl + "/wd/hub"), co.ToCapabilities(), TimeSpan.FromMinutes(3));
                        }
                        else
                        {
                            driver = new ChromeDriver(ThirdPartyExe, co);

                        }
                        break;

                    case "ie":
                    case "iexplorer":
                    case "internetexplorer":
                        InternetExplorerOptions ieOptions = new InternetExplorerOptions();
                        // IE is set to accept untrusted certificates and to ignore the Protected
                        // Mode settings and the zoom level, which the IE driver otherwise checks
                        // before starting.
                        ieOptions.AddAdditionalCapability(CapabilityType.AcceptSslCertificates, true);
                        ieOptions.IntroduceInstabilityByIgnoringProtectedModeSettings = true;
                        ieOptions.EnableNativeEvents = true;
                        ieOptions.IgnoreZoomLevel = true;

                        if (isGrid)
                        {
                            driver = new RemoteWebDriver(new Uri("http://" + nodeurl + "/wd/hub"), ieOptions.ToCapabilities());
                        }
                        else
                        {
                            driver = new InternetExplorerDriver(ThirdPartyExe, ieOptions);

                        }
                        break;
                }
                driver.Manage().Window.Maximize();
                return driver;
            }
            catch (Exception)
            {

            }
            return driver;
        }
        /// <summary>
        /// Reports the hub as free unless its console text mentions requests waiting for a slot; an
        /// unreachable hub gives empty text and so also counts as free.
        /// </summary>
        private bool fnVerifyCheckServerNode(string machinename, string Port)
        {
            string result = fnGetResponceFromServer(machinename, Port);
            if (!result.ToLower().Contains("requests waiting for a slot to be free"))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Finds an alternative locator after the first one failed; a custom OR name returns its
        /// Secondary entry. Otherwise it reads OR\OR.json, whose first element maps locator kinds
        /// to property entries, and follows "Locator||Property" redirects until an entry is empty,
        /// returning the last target. An empty result means no alternative was found.
        /// </summary>
        public JObject fn_GetUpdatedLocatorProperty(string oldLocatorName, string oldlocatorProperty, bool CustomORCheck, string CustomORValue, JObject CustomORItemList)
        {
            JObject getUpdatedLocator = new JObject();

            if (CustomORCheck)
            {
                getUpdatedLocator = EvalueLogicalORValueSecondary(CustomORValue, CustomORItemList);
                return getUpdatedLocator;
            }
            string ORfilepath = dirpath + @"OR\OR.json";
            // The read and parse are outside the try, so a missing or malformed OR.json throws to
            // the caller.
            string Orjson = File.ReadAllText(ORfilepath);
            JArray jobjOR = JArray.Parse(Orjson);
            string KeytoCheck = "";
            try
            {
                // Maps the lowered locator name to the key casing used in OR.json, such as "xpath"
                // to "XPath"; an unknown name leaves the key empty, the lookup below throws, and
                // the result is empty.
                switch (oldLocatorName.Trim().ToLower())
                {
                    case "id":
                        KeytoCheck = "Id";
                        break;
                    case "name":
                        KeytoCheck = "Name";
                        break;
                    case "classname":
                        KeytoCheck = "ClassName";
                        break;
                    case "xpath":
                        KeytoCheck = "XPath";
                        break;
                    case "linktext":
                        KeytoCheck = "LinkText";
                        break;
                    case "partiallinktext":
                        KeytoCheck = "PartialLinkText";
                        break;
                    case "tagname":
                        KeytoCheck = "TagName";
                        break;
                    case "cssselector":
                        KeytoCheck = "CssSelector";
                        break;
                }
                string oldlocProperty = jobjOR[0][KeytoCheck][oldlocatorProperty].ToString();
                // If OR[0]["Id"]["btn"] is "XPath||//button" and OR[0]["XPath"]["//button"] is "",
                // the loop returns locator XPath and property //button after one pass. An entry
                // without "||" throws on splitvalue[1], and what was found before it is returned.
                while (oldlocProperty.Trim() != "")
                {
                    string KeyCheck = "||";
                    string[] splitvalue = oldlocProperty.Split(new[] { KeyCheck }, StringSplitOptions.None);
                    string locator = splitvalue[0];
                    string checkvalue = splitvalue[1];
                    oldlocProperty = jobjOR[0][locator][checkvalue].ToString();
                    getUpdatedLocator["locator"] = locator;
                    getUpdatedLocator["locatorproperty"] = checkvalue;
                    oldLocatorName = locator;
                }
            }
            catch (Exception)
            {

            }
            return getUpdatedLocator;
        }


        /// <summary>
        /// Turns "hh:mm:ss" into seconds: "01:05:07" gives 3600 + 300 + 7 = 3907; text with fewer
        /// than three numeric parts gives 0.
        /// </summary>
        public int fn_ConvertTimeDurationintosecond(string Timeduration)
        {
            int result = 0;
            try
            {
                string[] splittedvalue = Timeduration.Trim().Split(':');
                int hourvalue = 3600 * Convert.ToInt32(splittedvalue[0]);
                int minutevalue = 60 * Convert.ToInt32(splittedvalue[1]);
                int secondvalue = Convert.ToInt32(splittedvalue[2]);
                result = hourvalue + minutevalue + secondvalue;

            }
            catch (Exception)
            {

            }
            return result;
        }

        /// <summary>
        /// Sums the durations in the seventh cell of every report row whose class contains
        /// tdborder_1, which is the column FeedTestCaseStatusinTestSuite fills, and returns minutes
        /// rounded to two places. "00:01:30" and "00:02:00" give 210 seconds, so 3.5; a page with
        /// no such cells gives 0, since SelectNodes then returns null.
        /// </summary>
        public double fn_GetSumofExecutionofallTestScripts(string HtmlPath)
        {
            double finalresult = 0;
            double calculate = 0;
            try
            {
                string htmlcontent = System.IO.File.ReadAllText(HtmlPath);
                HtmlAgilityPack.HtmlDocument htmlDocument = new HtmlAgilityPack.HtmlDocument();
                htmlDocument.LoadHtml(htmlcontent);

                int count = htmlDocument.DocumentNode.SelectNodes("//tr/td[7][contains(@class,'tdborder_1')]").Count;
                for (int i = 0; i < count; i++)
                {
                    string totaltime = htmlDocument.DocumentNode.SelectNodes("//tr/td[7][contains(@class,'tdborder_1')]")[i].InnerText;
                    calculate = calculate + fn_ConvertTimeDurationintosecond(totaltime);
                }

                finalresult = calculate / 60;
                finalresult = Math.Round(finalresult, 2);
            }
            catch (Exception)
            {

            }
            return finalresult;
        }

        /// <summary>
        /// Turns each placeholder word back into the character it is replaced with below (+, :,
        /// braces, square brackets, a double quote and =); text without placeholders is returned as
        /// it was.
        /// </summary>
        public string ConvertJsoninactualFormat(string input)
        {
            if (input.Contains("auplussignau"))
            {
                input = input.Replace("auplussignau", "+");
            }
            if (input.Contains("aucolumnsignau"))
            {
                input = input.Replace("aucolumnsignau", ":");
            }
            if (input.Contains("aucurlyopenbracketau"))
            {
                input = input.Replace("aucurlyopenbracketau", "{");
            }
            if (input.Contains("aucurlyclosebracketau"))
            {
                input = input.Replace("aucurlyclosebracketau", "}");
            }
            if (input.Contains("aubigopenbracketau"))
            {
                input = input.Replace("aubigopenbracketau", "[");
            }
            if (input.Contains("aubigclosebracketau"))
            {
                input = input.Replace("aubigclosebracketau", "]");
            }
            if (input.Contains("audoublequotesau"))
            {
                input = input.Replace("audoublequotesau", "\"");
            }
            if (input.Contains("auequalsignau"))
            {
                input = input.Replace("auequalsignau", "=");
            }
            return input;
        }

        /// <summary>
        /// Downloads the URL with a JSON Accept header and parses the body as an object; a network
        /// error, a non-success status (WebClient throws on it) or a body that is not a JSON object
        /// gives an empty object.
        /// </summary>
        public JObject API_GetMethodWithJosnResponse(string API)
        {
            JObject result = new JObject();
            string content = "";
            try
            {
                WebClient client = new WebClient();
                client.Headers[HttpRequestHeader.Accept] = "application/json, text/plain, */*";
                content = client.DownloadString(API);
                client.Dispose();
                result = JObject.Parse(content);
                return result;
            }
            catch (Exception)
            {

            }
            return result;
        }


        /// <summary>
        /// Posts jsonObject serialised as JSON and parses the reply as an object; any failure gives
        /// an empty object.
        /// </summary>
        public JObject API_PostMethod(string API, JObject jsonObject)
        {
            string result = "";
            JObject getresult = new JObject();
            try
            {
                WebClient client = new WebClient();
                client.Headers.Add(HttpRequestHeader.ContentType, "application/json");
                string sendContent = JsonConvert.SerializeObject(jsonObject);
                result = client.UploadString(API, sendContent);
                client.Dispose();
                getresult = JObject.Parse(result);
            }
            catch (Exception)
            {

            }
            return getresult;
        }

        /// <summary>
        /// Starts an asynchronous GET and returns true without waiting for it, so true means only
        /// that the request was issued, and the response is never read; an invalid URL returns
        /// false.
        /// </summary>
        public bool API_GetMethodWithoutResponse(string API)
        {
            JObject result = new JObject();
           
            try
            {
                Uri myUrl = new Uri(API);

                WebClient client = new WebClient();
                client.Headers[HttpRequestHeader.Accept] = "application/json, text/plain, */*";
                var result1 = client.DownloadStringTaskAsync(myUrl);
                client.Dispose();
                return true;
            }
            catch (Exception)
            {

            }
            return false;
        }


        /// <summary>
        /// Starts one execution request per script, all at once on a shared HttpClient, then fills
        /// a result keyed "1" to "n" with Module, testid, testcasename, status, reportpath and
        /// duration, the shape CreateTestSuiteSummaryReports reads. Each reply must be JSON with
        /// status, htmlPath and testRunDuration; a failed request or a missing field throws out of
        /// the method.
        /// </summary>
        public JObject ExecuteTestScriptForCICD(string baseAPI, string env, string browser, string HubName, string HubPort, string RandomValue, JArray TestscriptCollection)
        {
            JObject getresult = new JObject();
            JObject jotestresult = new JObject();
            List<Task<String>> lstOfallTasks = new List<Task<String>>();
            string[] strURI = new string[TestscriptCollection.Count];
            List<string> lstOfUrl = new List<string>();
            HttpClient client = new HttpClient();

            try
            {
                for (int i = 0; i < TestscriptCollection.Count; i++)
                {
                    JObject jotestresluttemp = new JObject();
                    string Module = TestscriptCollection[i]["Module"].ToString();
                    string testid = TestscriptCollection[i]["TestID"].ToString();
                    string testcasename = TestscriptCollection[i]["TestCaseName"].ToString();
                    jotestresluttemp["Module"] = Module;
                    jotestresluttemp["testid"] = testid;
                    jotestresluttemp["testcasename"] = testcasename;
                    jotestresluttemp["status"] = "";
                    jotestresluttemp["reportpath"] = "";
                    jotestresluttemp["duration"] = "";

                    // Every request runs on the grid with screenshots for each step and carries
                    // the same clientmachineid, RandomValue, so all runs from one call share that
                    // id.
                    string testurl = baseAPI + "execution?module=" + Module + "&testid=" + testid + "&testcasename=" + testcasename + "&env=" + env + "&browser=" + browser + "&runat=SELENIUM GRID&screenshot=FOR EACH STEP&hubmachine=" + HubName + "&portnumber=" + HubPort + "&executionnature=Functional&clientmachineid=" + RandomValue;
                    strURI[i] = testurl;
                    jotestresult[(i + 1).ToString()] = jotestresluttemp;
                    Uri myUrl = new Uri(testurl);
                    lstOfallTasks.Add(client.GetStringAsync(myUrl));

                }
            }
            catch (Exception)
            {
                // An error while building the requests returns the entries made so far, with blank
                // status, path and duration.
                return jotestresult;
            }
            Task.WhenAll(lstOfallTasks);
            for (int i = 0; i < lstOfallTasks.Count; i++)
            {
                // Result blocks until that request finishes, so results are gathered in collection
                // order while the requests themselves run in parallel.
                JObject result = JObject.Parse(lstOfallTasks[i].Result);
                jotestresult[(i + 1).ToString()]["status"] = result["status"].ToString();
                jotestresult[(i + 1).ToString()]["reportpath"] = result["htmlPath"].ToString();
                jotestresult[(i + 1).ToString()]["duration"] = result["testRunDuration"].ToString();
            }
            try
            {
                lstOfallTasks.Clear();

                client.Dispose();
            }
            catch (Exception)
            {


            }
            return jotestresult;
            
        }
        /// <summary>
        /// Returns the body of a GET whatever the status code, with a new HttpClient for each call.
        /// </summary>
        public async Task<string> DownloadStringV1(string url)
        {
            HttpClient client = new HttpClient();
            HttpResponseMessage response = await client.GetAsync(url);
            string apiResult = await response.Content.ReadAsStringAsync();
            return apiResult;
        }


        private async Task<string> TaskwithoutDelay(string baseAPI, string env, string browser, string HubName, string HubPort, string RandomValue, JArray TestscriptCollection)
        {
            await Task.Run(() =>

            {


                JObject jotestresult = new JObject();
                for (int i = 0; i < TestscriptCollection.Count; i++)
                {
                    JObject jotestresluttemp = new JObject();
                    string Module = TestscriptCollection[i]["Module"].ToString();
                    string testid = TestscriptCollection[i]["TestID"].ToString();
                    string testcasename = TestscriptCollection[i]["TestCaseName"].ToString();
                    jotestresluttemp["Module"] = Module;
                    jotestresluttemp["testid"] = testid;
                    jotestresluttemp["testcasename"] = testcasename;
                    jotestresluttemp["status"] = "";
                    jotestresluttemp["reportpath"] = "";
                    jotestresluttemp["duration"] = "";

                    string testurl = baseAPI + "execution?module=" + Module + "&testid=" + testid + "&testcasename=" + testcasename + "&env=" + env + "&browser=" + browser + "&runat=SELENIUM GRID&screenshot=FOR EACH STEP&hubmachine=" + HubName + "&portnumber=" + HubPort + "&executionnature=Functional&clientmachineid=" + RandomValue;
                    WebClient client = new WebClient();
                    client.Headers[HttpRequestHeader.Accept] = "application/json, text/plain, */*";
                    client.Headers[HttpRequestHeader.ContentType] = "application/json";
                    Uri myUrl = new Uri(testurl);
                    var result = client.DownloadStringTaskAsync(myUrl);
                    Thread.Sleep(2000);
                    Task.Delay(TimeSpan.FromSeconds(2)).Wait();
                    client.Dispose();
                    jotestresult[(i + 1).ToString()] = jotestresluttemp;
                }

            });
            string final = await Task.Run(() =>
            {

                Task.Delay(TimeSpan.FromSeconds(1)).Wait();

                return "done";

            });

            return final;

        }

        /// <summary>
        /// Runs one iteration of a test script: steps keyed "1" to "n" run in order, each as a
        /// KeyWordClass keyword or, failing that, as a custom function from
        /// CustomFunction\&lt;action&gt;.json. It returns the updated iFailStepCount,
        /// iPassStepCount and TotalFailStepCount. It stops early on a missing test data column, a
        /// failed exitIfFail step, a missing custom function, or an exception escaping a step,
        /// returning the counts so far.
        /// </summary>
        public Dictionary<string, int> ExecuteTestSctiptBasedonLine(JToken TestscriptContent, JToken CommonData, JToken testscriptData,
            string TestID, string Iteration, string Environment, string screenshotoption, JToken OR, string TestReportFolder,
            System.IO.StreamWriter oReportWriter, int iFailStepCount, int iPassStepCount, int TotalFailStepCount, IWebDriver driver, JObject CustomORItem)
        {
            string CustomFunctionDirectory = dirpath + @"CustomFunction\";
            Dictionary<string, int> resultToReturn = new Dictionary<string, int>();
            resultToReturn.Add("iFailStepCount", iFailStepCount);
            resultToReturn.Add("iPassStepCount", iPassStepCount);
            resultToReturn.Add("TotalFailStepCount", TotalFailStepCount);


            // HTMLStepCounter numbers report rows from 1 within this call and grows once per
            // reported row, including each step of an expanded custom function.
            int HTMLStepCounter = 1;
            try
            {
                string OriginalscreenShotOption = screenshotoption;
                string testDataInput = "";
                string Env = Environment;

                string screenShotOption = screenshotoption;
                string Evaluatedexpressvalue = "";
                // Session values captured by session. references live only for this call and are
                // cleared at its end.
                Dictionary<string, string> sessionvariableList = new Dictionary<string, string>();
                string sessionvariable = "";
                HTMLStepCounter = 1;
                for (int i = 1; i <= TestscriptContent.Count(); i++)
                {
                    Dictionary<string, string> ReportParam = new Dictionary<string, string>();
                    JObject jsonresult = new JObject();
                    // Every step must have all seven fields; a missing one makes ToString throw,
                    // which ends the run through the outer catch.
                    string TestStepID = TestscriptContent[i.ToString()]["teststepid"].ToString();
                    string StepDescription = TestscriptContent[i.ToString()]["stepdescription"].ToString();
                    string Action = TestscriptContent[i.ToString()]["action"].ToString();
                    string Locator = TestscriptContent[i.ToString()]["locator"].ToString();
                    string LocatorProperty = TestscriptContent[i.ToString()]["locatorproperty"].ToString();
                    string value = TestscriptContent[i.ToString()]["value"].ToString();
                    string exitIfFail = TestscriptContent[i.ToString()]["exitIfFail"].ToString();

                    bool CustomORCheck = false;
                    string CustomORCheckString = "";


                    bool checkKeywordExist = CheckKeywordinKeywordClass(Action.Trim());
                    
                    if (checkKeywordExist)
                    {
                        int Iterationt = Convert.ToInt32(Iteration);
                        if (LocatorProperty != "")
                        {
                            // A property "OR.<name>" is replaced by the Primary locator kind and
                            // property from CustomORItem, and the name is kept so a lookup failure
                            // can try its Secondary entry.
                            if (LocatorProperty.StartsWith("OR."))
                            {
                                CustomORCheck = true;
                                CustomORCheckString = LocatorProperty;
                                JObject getUpdatedLocator = EvalueLogicalORValue(LocatorProperty, CustomORItem);
                                Locator = getUpdatedLocator["locator"].ToString();
                                LocatorProperty = getUpdatedLocator["locatorproperty"].ToString();
                            }
                            // The property then goes through the object repository and the
                            // c./t./utility./session. expansion; Iteration is zero-based here too.
                            LocatorProperty = EvaluteORExpression(Locator, LocatorProperty, OR, CommonData, testscriptData, Iterationt, sessionvariableList);
                        }

                        testDataInput = value;

                        Evaluatedexpressvalue = EvaluteTestDataExpression(value, CommonData, testscriptData, Iterationt, screenShotOption,
                            StepDescription, TestReportFolder, oReportWriter, iFailStepCount, iPassStepCount,TotalFailStepCount, HTMLStepCounter, driver, ReportParam, sessionvariableList, sessionvariable);

                        // EvaluteTestDataExpression has already written the Fail row, so only the
                        // counters change before the run stops.
                        if (Evaluatedexpressvalue.Equals("testdatacolumnisnotfound"))
                        {
                            iFailStepCount++;
                            resultToReturn["iFailStepCount"] = iFailStepCount;
                            resultToReturn["TotalFailStepCount"] = resultToReturn["TotalFailStepCount"] + 1;
                            return resultToReturn;
                        }



                        testDataInput = Evaluatedexpressvalue;

                        By TagName = generateTagName(Locator, LocatorProperty);
                        IWebElement element = null;
                        bool isElementException = false;
                        try
                        {
                            // For waitforelement no element is looked up, so that keyword gets a
                            // null element and only TagName.
                            if (!Action.Trim().ToLower().Equals("waitforelement"))
                            {
                                element = generateElementStatement(driver, Locator, LocatorProperty);
                            }
                        }
                        catch (Exception e)
                        {
                            GenericClass Gn = new GenericClass();
                            // When the lookup throws, an alternative is tried: the custom OR
                            // Secondary entry or the OR.json redirect chain. If none exists or the
                            // retry also throws, the step is reported as failed, with the
                            // exception message in its parameter table, and no keyword runs.
                            JObject getUpdatedLocator = Gn.fn_GetUpdatedLocatorProperty(Locator, LocatorProperty, CustomORCheck, CustomORCheckString, CustomORItem);
                            if (getUpdatedLocator.Count == 0)
                            {
                                ReportParam.Add("Exception Message", e.Message);
                                iFailStepCount++;
                                resultToReturn["iFailStepCount"] = iFailStepCount;
                                resultToReturn["TotalFailStepCount"] = resultToReturn["TotalFailStepCount"] + 1;
                                ReportStepNew(screenShotOption, HTMLStepCounter.ToString(), Iteration, StepDescription, "Unable to perform Action  '" + Action + "'.",
                                    "Fail", TestReportFolder, oReportWriter, driver, ReportParam);
                                isElementException = true;
                                HTMLStepCounter++;
                            }
                            else
                            {
                                try
                                {
                                    element = generateElementStatement(driver, getUpdatedLocator["locator"].ToString(), getUpdatedLocator["locatorproperty"].ToString());
                                }
                                catch (Exception e1)
                                {
                                    ReportParam.Add("Exception Message", e1.Message);
                                    iFailStepCount++;
                                    resultToReturn["iFailStepCount"] = iFailStepCount;
                                    resultToReturn["TotalFailStepCount"] = resultToReturn["TotalFailStepCount"] + 1;
                                    ReportStepNew(screenShotOption, HTMLStepCounter.ToString(), Iteration, StepDescription, "Unable to perform Action  '" + Action + "'.",
                                        "Fail", TestReportFolder, oReportWriter, driver, ReportParam);
                                    HTMLStepCounter++;
                                    isElementException = true;
                                }
                            }

                        }
                        if (!isElementException)
                        {
                            jsonresult = CallingKeyword(Action, driver, element, TagName, testDataInput);
                            try
                            {
                                // The keyword's message becomes the value that the next new
                                // session. name captures.
                                sessionvariable = jsonresult["message"].ToString();
                            }
                            catch (Exception)
                            {

                            }

                            // dictTestParameters must be a JSON object of strings; it becomes the
                            // parameter table shown in the report row.
                            ReportParam = JObject.FromObject(jsonresult["dictTestParameters"]).ToObject<Dictionary<string, string>>();
                            if (jsonresult["status"].ToString() == "Fail")
                            {


                                iFailStepCount++;
                                resultToReturn["iFailStepCount"] = iFailStepCount;
                                resultToReturn["TotalFailStepCount"] = resultToReturn["TotalFailStepCount"] + 1;
                                ReportStepNew(screenShotOption, HTMLStepCounter.ToString(), Iteration, StepDescription, jsonresult["SelError"].ToString(),
                                    "Fail", TestReportFolder, oReportWriter, driver, ReportParam);
                                HTMLStepCounter++;
                            }
                            else
                            {
                                iPassStepCount++;
                                resultToReturn["iPassStepCount"] = iPassStepCount;
                                ReportStepNew(screenShotOption, HTMLStepCounter.ToString(), Iteration, StepDescription, "Action  <b>" + Action + "</b> perform successfully.",
                                "Pass", TestReportFolder, oReportWriter, driver, ReportParam);

                                HTMLStepCounter++;
                            }
                        }
                        // Only yes or y, in any case, stops the run, and only when SelError is
                        // non-empty. After an element lookup failure jsonresult is still empty, so
                        // reading SelError throws and the outer catch likewise ends the run;
                        // keywords used in such steps must return a SelError field.
                        if (exitIfFail.ToLower().Equals("yes") || exitIfFail.ToLower().Equals("y"))
                        {
                            if (jsonresult["SelError"].ToString() != "")
                            {
                                return resultToReturn;
                            }
                        }
                    }
                    else
                    {

                        // A name that is not a keyword is looked up as a custom function file; if
                        // that file is missing, the step fails and the run stops.
                        bool checkfile = File.Exists(CustomFunctionDirectory + "" + Action + ".json");
                        if (checkfile)
                        {
                            int Datacount = 0;
                            List<string> lsttestdata = new List<string>();
                            // The step's comma-separated value supplies the function's parameters:
                            // each inner step whose value starts with "t." takes the next one in
                            // order, so with "admin,secret" the first such step gets "admin" and
                            // the second "secret". Once the parameters run out, an inner step
                            // keeps its own "t." value, which then reads the test data.
                            List<string> lsttestdatasimple = value.Split(',').ToList();
                            // Nested custom functions are flattened into one numbered list, where
                            // element jk holds step jk + 1 under that key.
                            JArray joCustomfunctionData = GetAllStepsStepsFunction(CustomFunctionDirectory, Action);
                            for (int jk = 0; jk < joCustomfunctionData.Count; jk++)
                            {
                                ReportParam = new Dictionary<string, string>();
                                jsonresult = new JObject();
                                TestStepID = joCustomfunctionData[jk][(jk + 1).ToString()]["teststepid"].ToString();
                                StepDescription = joCustomfunctionData[jk][(jk + 1).ToString()]["stepdescription"].ToString();
                                Action = joCustomfunctionData[jk][(jk + 1).ToString()]["action"].ToString();
                                Locator = joCustomfunctionData[jk][(jk + 1).ToString()]["locator"].ToString();
                                LocatorProperty = joCustomfunctionData[jk][(jk + 1).ToString()]["locatorproperty"].ToString();
                                value = joCustomfunctionData[jk][(jk + 1).ToString()]["value"].ToString();
                                string checkvalueinCF = value;
                                if (value.StartsWith("t."))
                                {
                                    try
                                    {
                                        value = lsttestdatasimple[Datacount];
                                        Datacount++;
                                    }
                                    catch (Exception)
                                    {
                                        value= joCustomfunctionData[jk][(jk + 1).ToString()]["value"].ToString();
                                    }
                                }

                                // Locator properties draw on the same parameter list but with
                                // their own count starting at 0, independent of Datacount.
                                LocatorProperty = ConvertLocatorPropertywithustomParameter(LocatorProperty, lsttestdatasimple);

                                
                                // CustomORCheck stays false for inner steps because "OR." names
                                // are expanded only for keyword steps, so their locator fallback
                                // always uses OR.json.
                                exitIfFail = joCustomfunctionData[jk][(jk + 1).ToString()]["exitIfFail"].ToString();
                                int Iterationt = Convert.ToInt32(Iteration);
                                if (LocatorProperty != "")
                                {
                                    LocatorProperty = EvaluteORExpression(Locator, LocatorProperty, OR, CommonData, testscriptData, Iterationt, sessionvariableList);
                                }

                                testDataInput = value;

                                Evaluatedexpressvalue = EvaluteTestDataExpression(value, CommonData, testscriptData, Iterationt, screenShotOption,
                                    StepDescription, TestReportFolder, oReportWriter, iFailStepCount, iPassStepCount,TotalFailStepCount, HTMLStepCounter, driver, ReportParam, sessionvariableList, sessionvariable);

                                if (Evaluatedexpressvalue.Equals("testdatacolumnisnotfound"))
                                {
                                    iFailStepCount++;
                                    resultToReturn["iFailStepCount"] = iFailStepCount;
                                    resultToReturn["TotalFailStepCount"] = resultToReturn["TotalFailStepCount"] + 1;
                                    return resultToReturn;
                                }



                                testDataInput = Evaluatedexpressvalue;

                                By TagName = generateTagName(Locator, LocatorProperty);
                                IWebElement element = null;
                                bool isElementException = false;
                                try
                                {
                                    if (!Action.Trim().ToLower().Equals("waitforelement"))
                                    {
                                        element = generateElementStatement(driver, Locator, LocatorProperty);
                                    }
                                }
                                catch (Exception e)
                                {
                                    GenericClass Gn = new GenericClass();
                                    JObject getUpdatedLocator = Gn.fn_GetUpdatedLocatorProperty(Locator, LocatorProperty, CustomORCheck, CustomORCheckString, CustomORItem);
                                    if (getUpdatedLocator.Count == 0)
                                    {
                                        ReportParam.Add("Exception Message", e.Message);
                                        iFailStepCount++;
                                        resultToReturn["iFailStepCount"] = iFailStepCount;
                                        resultToReturn["TotalFailStepCount"] = resultToReturn["TotalFailStepCount"] + 1;
                                        ReportStepNew(screenShotOption, HTMLStepCounter.ToString(), Iteration, StepDescription, "Unable to perform Action  '" + Action + "'.",
                                            "Fail", TestReportFolder, oReportWriter, driver, ReportParam);
                                        isElementException = true;
                                        HTMLStepCounter++;
                                    }
                                    else
                                    {
                                        try
                                        {
                                            element = generateElementStatement(driver, getUpdatedLocator["locator"].ToString(), getUpdatedLocator["locatorproperty"].ToString());
                                        }
                                        catch (Exception e1)
                                        {
                                            ReportParam.Add("Exception Message", e1.Message);
                                            iFailStepCount++;
                                            resultToReturn["iFailStepCount"] = iFailStepCount;
                                            resultToReturn["TotalFailStepCount"] = resultToReturn["TotalFailStepCount"] + 1;
                                            ReportStepNew(screenShotOption, HTMLStepCounter.ToString(), Iteration, StepDescription, "Unable to perform Action  '" + Action + "'.",
                                                "Fail", TestReportFolder, oReportWriter, driver, ReportParam);
                                            HTMLStepCounter++;
                                            isElementException = true;
                                        }
                                    }

                                }
                                if (!isElementException)
                                {
                                    jsonresult = CallingKeyword(Action, driver, element, TagName, testDataInput);
                                    try
                                    {
                                        sessionvariable = jsonresult["message"].ToString();
                                    }
                                    catch (Exception)
                                    {

                                    }
                                    ReportParam = JObject.FromObject(jsonresult["dictTestParameters"]).ToObject<Dictionary<string, string>>();
                                    if (jsonresult["status"].ToString() == "Fail")
                                    {
                                        
                                        
                                        iFailStepCount++;
                                        resultToReturn["iFailStepCount"] = iFailStepCount;
                                        resultToReturn["TotalFailStepCount"] = resultToReturn["TotalFailStepCount"] + 1;
                                        ReportStepNew(screenShotOption, HTMLStepCounter.ToString(), Iteration, StepDescription, jsonresult["SelError"].ToString(),
                                            "Fail", TestReportFolder, oReportWriter, driver, ReportParam);


                                        HTMLStepCounter++;
                                    }
                                    else
                                    {
                                        iPassStepCount++;
                                        resultToReturn["iPassStepCount"] = iPassStepCount;
                                        ReportStepNew(screenShotOption, HTMLStepCounter.ToString(), Iteration, StepDescription, "Action  <b>" + Action + "</b> perform successfully.",
                                        "Pass", TestReportFolder, oReportWriter, driver, ReportParam);
                                        HTMLStepCounter++;
                                    }
                                }
                                if (exitIfFail.ToLower().Equals("yes") || exitIfFail.ToLower().Equals("y"))
                                {
                                    if (jsonresult["SelError"].ToString() != "")
                                    {
                                        return resultToReturn;
                                    }
                                }
                            }

                        }
                        else
                        {
                            iFailStepCount++;
                            resultToReturn["iFailStepCount"] = iFailStepCount;
                            resultToReturn["TotalFailStepCount"] = resultToReturn["TotalFailStepCount"] + 1;

                            jsonresult["SelError"] = "Custom function <b>" + Action + "</b> does not exist on server.";
                            ReportStepNew(screenShotOption, HTMLStepCounter.ToString(), Iteration, StepDescription, jsonresult["SelError"].ToString(),
                            "Fail", TestReportFolder, oReportWriter, driver, ReportParam);
                            HTMLStepCounter++;
                            return resultToReturn;
                        }
                    }
                }
                sessionvariableList.Clear();
            }
            catch (Exception)
            {
            }
            return resultToReturn;
        }

        /// <summary>
        /// Lists, in step order, the step values that start with "t.", which are the parameters a
        /// custom function expects; element i must hold step i + 1 under that key.
        /// </summary>
        public List<string> GetListOfallTestDatainCustomFunction(JArray Input)
        {
            List<string> lsttestdataparam = new List<string>();
            for (int i = 0; i < Input.Count; i++)
            {
                string value = Input[i][(i + 1).ToString()]["value"].ToString();
                if(value.StartsWith("t."))
                {
                    lsttestdataparam.Add(value);
                }
            }
            return lsttestdataparam;
        }

        public string ConvertLocatorPropertywithustomParameter(string Input, List<string> CustomFunctionParam)
        {
            string resulttoReturn = Input;
            List<string> lsttestdata = new List<string>();
            if (Input.Contains("+"))
            {
                int ikl = 0;
                string[] inputSplit = Input.Split('+');
                foreach (var item in inputSplit)
                {
                    if(item.StartsWith("t."))
                    {
                        try
                        {
                            resulttoReturn = resulttoReturn.Replace("+" + item+"+", "+" + CustomFunctionParam[ikl]+"+");
                            ikl++;
                        }
                        catch (Exception)
                        {


                        }
                    }
                }
            }
            return resulttoReturn;
        }

        /// <summary>
        /// Reads CustomFunction\&lt;cusFun&gt;.json, whose cusFun property holds steps keyed "1" to
        /// "n", and returns them renumbered, with any step naming another custom function file
        /// replaced by that function's expanded steps. Steps [click, G, type], where G holds two
        /// steps, give four steps numbered 1 to 4. A read or shape error returns the steps gathered
        /// so far.
        /// </summary>
        public JArray GetAllStepsStepsFunction(string CustomFunctionDirectory, string cusFun)
        {
            JArray lststepToReturn = new JArray();
            JObject joReturn = new JObject();
            JObject jsonresult = new JObject();
            int Joindex = 1;
            try
            {
                JObject stepcontent = JObject.Parse(File.ReadAllText(CustomFunctionDirectory + cusFun + ".json"));
                JObject Steps = JObject.Parse(stepcontent[cusFun].ToString());
                JObject parentsteps = Steps;
                for (int ik = 0; ik < Steps.Count; ik++)
                {

                    string newAction = Steps[(ik+1).ToString()]["action"].ToString();
                    if (File.Exists(CustomFunctionDirectory + newAction + ".json"))
                    {
                        JArray getstepsfromfuncion = GetStepsFromFunction(CustomFunctionDirectory, newAction);

                        for (int il = 0; il < getstepsfromfuncion.Count; il++)
                        {
                            JObject jonew = new JObject();
                            jonew["teststepid"] = Joindex;
                            jonew["stepdescription"] = getstepsfromfuncion[il][(il+1).ToString()]["stepdescription"].ToString();
                            jonew["action"] = getstepsfromfuncion[il][(il + 1).ToString()]["action"].ToString();
                            jonew["locator"] = getstepsfromfuncion[il][(il + 1).ToString()]["locator"].ToString();
                            jonew["locatorproperty"] = getstepsfromfuncion[il][(il + 1).ToString()]["locatorproperty"].ToString();
                            jonew["value"] = getstepsfromfuncion[il][(il + 1).ToString()]["value"].ToString();
                            jonew["exitIfFail"] = getstepsfromfuncion[il][(il + 1).ToString()]["exitIfFail"].ToString();
                            joReturn[Joindex.ToString()] = jonew;
                            // The same growing joReturn is added after each step, so element i
                            // holds step i + 1 under key i + 1, which is how
                            // ExecuteTestSctiptBasedonLine reads it.
                            lststepToReturn.Add(joReturn);
                            Joindex++;
                        }
                    }
                    else
                    {
                        JObject jonew = new JObject();
                        jonew["teststepid"] = Joindex;
                        jonew["stepdescription"] = Steps[(ik + 1).ToString()]["stepdescription"].ToString();
                        jonew["action"] = Steps[(ik + 1).ToString()]["action"].ToString();
                        jonew["locator"] = Steps[(ik + 1).ToString()]["locator"].ToString();
                        jonew["locatorproperty"] = Steps[(ik + 1).ToString()]["locatorproperty"].ToString();
                        jonew["value"] = Steps[(ik + 1).ToString()]["value"].ToString();
                        jonew["exitIfFail"] = Steps[(ik + 1).ToString()]["exitIfFail"].ToString();
                        joReturn[Joindex.ToString()] = jonew;
                        lststepToReturn.Add(joReturn);
                        Joindex++;
                    }


                }
            }
            catch (Exception)
            {
                
            }
            return lststepToReturn;

        }

        /// <summary>
        /// Expands a custom function the same way, recursing into nested ones. callers lists the
        /// functions being expanded on the current path, so a function that calls itself directly
        /// or through others stays an ordinary step. Each call copies the list, so sibling
        /// expansions do not see each other.
        /// </summary>
        public JArray GetStepsFromFunction(string CustomFunctionDirectory, string cusFun, List<string> callers = null)
        {
            callers = new List<string>(callers ?? new List<string>()) { cusFun };
            JArray lststepToReturn = new JArray();
            JObject jsonresult = new JObject();
            int Joindex = 1;
            try
            {
                JObject stepcontent = JObject.Parse(File.ReadAllText(CustomFunctionDirectory + cusFun + ".json"));
                JObject Steps = JObject.Parse(stepcontent[cusFun].ToString());
                JObject parentsteps = Steps;
                JObject lsto = new JObject();
                for (int i = 0; i < Steps.Count; i++)
                {
                    
                    string newAction = Steps[(i+1).ToString()]["action"].ToString();
                    // A nested function's steps take this step's place and the remaining steps
                    // follow; a function already being expanded stays a step of its own.
                    if (File.Exists(CustomFunctionDirectory + newAction + ".json") && !callers.Contains(newAction))
                    {
                        // The last array element holds the nested function's full step set, so
                        // only it is read; its steps are renumbered in place and take this step's
                        // position.
                        JObject nestedsteps = (JObject)GetStepsFromFunction(CustomFunctionDirectory, newAction, callers).LastOrDefault() ?? new JObject();
                        foreach (JProperty nestedstep in nestedsteps.Properties())
                        {
                            nestedstep.Value["teststepid"] = Joindex;
                            lsto[Joindex.ToString()] = nestedstep.Value;
                            lststepToReturn.Add(lsto);
                            Joindex++;
                        }
                    }
                    else
                    {
                        JObject jonew = new JObject();
                        jonew["teststepid"] = Joindex;
                        jonew["stepdescription"] = Steps[(i + 1).ToString()]["stepdescription"].ToString();
                        jonew["action"] = newAction;

                        jonew["locator"] = Steps[(i + 1).ToString()]["locator"].ToString();
                        jonew["locatorproperty"] = Steps[(i + 1).ToString()]["locatorproperty"].ToString();
                        jonew["value"] = Steps[(i + 1).ToString()]["value"].ToString();
                        jonew["exitIfFail"] = Steps[(i + 1).ToString()]["exitIfFail"].ToString();
                        lsto[Joindex.ToString()] = jonew;
                        lststepToReturn.Add(lsto);
                        Joindex++;
                    }


                }
            }
            catch (Exception)
            {
            }
            return lststepToReturn;

        }

        /// <summary>
        /// Dispatches on the exact upper-case method name; any other name leaves the result empty
        /// apart from URI, which is added in every case.
        /// </summary>
        public JObject APICall(string APIURI, string httpMethod, JObject HTTPHeader, JObject Body)
        {
            JObject result = new JObject();
            switch (httpMethod)
            {
                case "POST":
                    result = API_POST(APIURI, HTTPHeader, Body);
                    break;
                case "PUT":
                    result = API_PUT(APIURI, HTTPHeader, Body);
                    break;
                case "GET":
                    result = API_GET(APIURI, HTTPHeader, Body);
                    break;
                case "DELETE":
                    result = API_DELETE(APIURI, HTTPHeader, Body);
                    break;
                case "PATCH":
                    result = API_PATCH(APIURI, HTTPHeader, Body);
                    break;
            }
            result["URI"] = APIURI;
            return result;
        }

        /// <summary>
        /// Sends a POST with the given headers and the body as a JSON request body, and returns
        /// ResponseBody, ResponseCode, ResponseHeader, RequestBody, RequestHeader and success. An
        /// exception during the call gives success false, the message as ResponseBody and an empty
        /// code.
        /// </summary>
        public JObject API_POST(string APIURL, JObject HttpHeader, JObject Body)
        {

            JObject result = new JObject();
            result["success"] = true;
            JObject joresponseHeader = new JObject();
            RestClient restClient = new RestClient(APIURL);
            RestRequest request = new RestRequest(Method.POST);
            foreach (var item in HttpHeader)
            {
                string headerName = item.Key;
                string headerValue = HttpHeader[headerName].ToString();
                request.AddHeader(headerName, headerValue);
            }
            try
            {
                request.AddParameter("application/json", Body, ParameterType.RequestBody);
                IRestResponse response = restClient.Execute(request);
                string strResponseBody = response.Content;


                foreach (var item in response.Headers)
                {
                    // Each response header prints as "Name=Value"; splitting at the first '='
                    // keeps values that contain '=' whole. A repeated name makes JObject.Add
                    // throw, which turns the whole result into a failure.
                    string[] responseheader = item.ToString().Split(new[] { '=' }, 2);
                    joresponseHeader.Add(responseheader[0], responseheader[1]);

                }
                var ResponseCode = (int)response.StatusCode;

                result["ResponseBody"] = strResponseBody;
                result["ResponseCode"] = ResponseCode.ToString();
                result["ResponseHeader"] = joresponseHeader;
                result["RequestBody"] = Body;
                result["RequestHeader"] = HttpHeader;
                return result;

            }
            catch (Exception ex)
            {


                result["ResponseBody"] = ex.Message;
                result["ResponseCode"] = "";
                result["ResponseHeader"] = joresponseHeader;
                result["RequestBody"] = Body;
                result["RequestHeader"] = HttpHeader;

                result["success"] = false;
            }

            return result;
        }

        /// <summary>
        /// Same shape and behaviour as API_POST, but with PUT.
        /// </summary>
        public JObject API_PUT(string APIURL, JObject HttpHeader, JObject Body)
        {

            JObject result = new JObject();
            JObject joresponseHeader = new JObject();
            RestClient restClient = new RestClient(APIURL);
            RestRequest request = new RestRequest(Method.PUT);
            foreach (var item in HttpHeader)
            {
                string headerName = item.Key;
                string headerValue = HttpHeader[headerName].ToString();
                request.AddHeader(headerName, headerValue);
            }
            try
            {
                request.AddParameter("application/json", Body, ParameterType.RequestBody);
                IRestResponse response = restClient.Execute(request);
                string strResponseBody = response.Content;


                foreach (var item in response.Headers)
                {
                    string[] responseheader = item.ToString().Split(new[] { '=' }, 2);
                    joresponseHeader.Add(responseheader[0], responseheader[1]);

                }
                var ResponseCode = (int)response.StatusCode;

                result["ResponseBody"] = strResponseBody;
                result["ResponseCode"] = ResponseCode.ToString();
                result["ResponseHeader"] = joresponseHeader;
                result["RequestBody"] = Body;
                result["RequestHeader"] = HttpHeader;
                result["success"] = true;
                return result;

            }
            catch (Exception ex)
            {


                result["ResponseBody"] = ex.Message;
                result["ResponseCode"] = "";
                result["ResponseHeader"] = joresponseHeader;
                result["RequestBody"] = Body;
                result["RequestHeader"] = HttpHeader;

                result["success"] = false;
            }

            return result;
        }

        /// <summary>
        /// For GET the body's properties are added as ordinary request parameters rather than a
        /// JSON body, and on failure RequestBody holds the URL instead of the body.
        /// </summary>
        public JObject API_GET(string APIURL, JObject HttpHeader, JObject Body)
        {

            JObject result = new JObject();
            JObject joresponseHeader = new JObject();
            RestClient restClient = new RestClient(APIURL);
            RestRequest request = new RestRequest(Method.GET);

            foreach (var item in HttpHeader)
            {
                string headerName = item.Key;
                string headerValue = HttpHeader[headerName].ToString();
                request.AddHeader(headerName, headerValue);
            }
            if (Body.Count > 0)
            {
                foreach (var item in Body)
                {
                    string columnName = item.Key;
                    object columnValue = Body[columnName];
                    request.AddParameter(columnName, columnValue);
                }
            }

            try
            {

                IRestResponse response = restClient.Execute(request);
                string strResponseBody = response.Content;


                foreach (var item in response.Headers)
                {
                    string[] responseheader = item.ToString().Split(new[] { '=' }, 2);
                    joresponseHeader.Add(responseheader[0], responseheader[1]);

                }
                var ResponseCode = (int)response.StatusCode;

                result["ResponseBody"] = strResponseBody;
                result["ResponseCode"] = ResponseCode.ToString();
                result["ResponseHeader"] = joresponseHeader;
                result["RequestBody"] = Body;
                result["RequestHeader"] = HttpHeader;
                result["success"] = true;
                return result;
            }
            catch (Exception ex)
            {

                result["ResponseBody"] = ex.Message;
                result["ResponseCode"] = "";
                result["ResponseHeader"] = joresponseHeader;
                result["RequestBody"] = APIURL;
                result["RequestHeader"] = HttpHeader;
                result["success"] = false;
            }

            return result;
        }

        /// <summary>
        /// DELETE sends the body's properties as string parameters and reports the URL as
        /// RequestBody in both outcomes.
        /// </summary>
        public JObject API_DELETE(string APIURL, JObject HttpHeader, JObject Body)
        {

            JObject result = new JObject();
            JObject joresponseHeader = new JObject();
            RestClient restClient = new RestClient(APIURL);
            RestRequest request = new RestRequest(Method.DELETE);
            foreach (var item in HttpHeader)
            {
                string headerName = item.Key;
                string headerValue = HttpHeader[headerName].ToString();
                request.AddHeader(headerName, headerValue);
            }

            if (Body.Count > 0)
            {
                foreach (var item in Body)
                {
                    string columnName = item.Key;
                    string columnValue = Body[columnName].ToString();
                    request.AddParameter(columnName, columnValue);
                }
            }
            try
            {

                IRestResponse response = restClient.Execute(request);
                string strResponseBody = response.Content;


                foreach (var item in response.Headers)
                {
                    string[] responseheader = item.ToString().Split(new[] { '=' }, 2);
                    joresponseHeader.Add(responseheader[0], responseheader[1]);

                }
                var ResponseCode = (int)response.StatusCode;

                result["ResponseBody"] = strResponseBody;
                result["ResponseCode"] = ResponseCode.ToString();
                result["ResponseHeader"] = joresponseHeader;
                result["RequestBody"] = APIURL;
                result["RequestHeader"] = HttpHeader;
                result["success"] = true;
                return result;
            }
            catch (Exception ex)
            {

                result["ResponseBody"] = ex.Message;
                result["ResponseCode"] = "";
                result["ResponseHeader"] = joresponseHeader;
                result["RequestBody"] = APIURL;
                result["RequestHeader"] = HttpHeader;

                result["success"] = false;
            }

            return result;
        }

        /// <summary>
        /// Same as API_POST, but with PATCH.
        /// </summary>
        public JObject API_PATCH(string APIURL, JObject HttpHeader, JObject Body)
        {

            JObject result = new JObject();
            JObject joresponseHeader = new JObject();
            RestClient restClient = new RestClient(APIURL);
            RestRequest request = new RestRequest(Method.PATCH);
            foreach (var item in HttpHeader)
            {
                string headerName = item.Key;
                string headerValue = HttpHeader[headerName].ToString();
                request.AddHeader(headerName, headerValue);
            }
            try
            {
                request.AddParameter("application/json", Body, ParameterType.RequestBody);
                IRestResponse response = restClient.Execute(request);
                string strResponseBody = response.Content;


                foreach (var item in response.Headers)
                {
                    string[] responseheader = item.ToString().Split(new[] { '=' }, 2);
                    joresponseHeader.Add(responseheader[0], responseheader[1]);

                }
                var ResponseCode = (int)response.StatusCode;

                result["ResponseBody"] = strResponseBody;
                result["ResponseCode"] = ResponseCode.ToString();
                result["ResponseHeader"] = joresponseHeader;
                result["RequestBody"] = Body;
                result["RequestHeader"] = HttpHeader;
                result["success"] = true;
                return result;

            }
            catch (Exception ex)
            {


                result["ResponseBody"] = ex.Message;
                result["ResponseCode"] = "";
                result["ResponseHeader"] = joresponseHeader;
                result["RequestBody"] = Body;
                result["RequestHeader"] = HttpHeader;

                result["success"] = false;
            }

            return result;
        }


    }
}
