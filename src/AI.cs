/*
 * Turns free-text test step descriptions into structured automation steps. AI_ConvertAISteps loads
 * a JSON object repository from disk and passes each step's description to AI_GetStepsDefinition,
 * which picks an action by keyword and cuts out the phrase naming the target element. Each step's
 * test data is then either reused through CheckValueisPresetinTestDataorSessionvariable or stored
 * under a key built from that phrase. SaveElementPropertyinOR records primary and secondary XPaths
 * for each new element key and rewrites the repository file. A separate helper builds an OLE DB
 * connection to an Excel workbook after killing running Excel processes.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using OpenQA.Selenium;
using OpenQA.Selenium.Chrome;
using OpenQA.Selenium.Interactions;
using OpenQA.Selenium.Support.UI;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web;

namespace AutomationStudioAPI
{
    /// <summary>
    /// Has no instance fields. Each AI_ConvertAISteps call builds its own test data, session
    /// variable and repository objects, so calls share only the static dirpath and the repository
    /// file on disk.
    /// </summary>
    public class AI
    {
        /// <summary>
        /// Set once when the type is first used. "WEB\" is appended directly, so the RectjsDir
        /// setting must end with a directory separator. String.Concat treats a missing setting as
        /// empty, which leaves a relative "WEB\" path.
        /// </summary>
        public static string dirpath = string.Concat(System.Web.Configuration.WebConfigurationManager.AppSettings["RectjsDir"], @"WEB\");

        /// <summary>
        /// Always returns an object with string keys action, value and locatorproperty. It first
        /// looks for multi-word phrases in a cleaned copy of the step. If none matches, it checks
        /// for single exact words in the raw step. Finally it takes the text after the matched
        /// keyword as the locator. Any exception is swallowed, and the object is returned with
        /// whatever was set before the failure.
        /// </summary>
        public JObject AI_GetStepsDefinition(string stepInfo)
        {
            // Defaults let callers read all three keys even when nothing matches or the parse
            // fails part way.
            JObject obj = new JObject();
            obj["action"] = "";
            obj["value"] = "";
            obj["locatorproperty"] = "";
            // The text the locator is split on. It must appear in the raw lowercased step, not
            // only in the cleaned one, for a locator to be produced.
            string matchedKeyword = "";
            try
            {
                // Stays true only when one of the phrase cases below matches.
                bool isCheckIfNotContains = true;
                // A null step makes the regex call throw, so the catch returns the three empty
                // defaults.
                string cleanedStep = fnRemoveSpecialCharacters(stepInfo).ToLower();
                // Guards are tested top to bottom and the first phrase found wins. For example,
                // "right click and get text of menu" contains "get text", which is tested before
                // "right click", so the action is GetText.
                switch (cleanedStep)
                {
                    case string s when s.Contains("js click"):
                        {
                            obj["action"] = "JSClick";
                            matchedKeyword = "js click";
                            break;
                        }
                    case string s when s.Contains("get text"):
                        {
                            obj["action"] = "GetText";
                            matchedKeyword = "get text";
                            break;
                        }
                    case string s when s.Contains("element count"):
                        {
                            obj["action"] = "GetElementCount";
                            matchedKeyword = "element count";
                            break;
                        }
                    case string s when s.Contains("get attribute"):
                        {
                            obj["action"] = "GetAttribute";
                            matchedKeyword = "get attribute";
                            break;
                        }
                    case string s when s.Contains("right click"):
                        {
                            obj["action"] = "RightClick";
                            matchedKeyword = "right click";
                            break;
                        }
                    case string s when s.Contains("select by value"):
                        {
                            obj["action"] = "SelectByValue";
                            matchedKeyword = "select by value";
                            break;
                        }
                    case string s when s.Contains("select by index"):
                        {
                            obj["action"] = "SelectByIndex";
                            matchedKeyword = "select by index";
                            break;
                        }
                    case string s when s.Contains("double click"):
                        {
                            obj["action"] = "DoubleClick";
                            matchedKeyword = "double click";
                            break;
                        }
                    case string s when s.Contains("wait for element"):
                        {
                            obj["action"] = "WaitForElement";
                            matchedKeyword = "wait for element";
                            break;
                        }
                    case string s when s.Contains("match element text"):
                        {
                            obj["action"] = "MatchElementText";
                            matchedKeyword = "match element text";
                            break;
                        }
                    case string s when s.Contains("element text"):
                        {
                            obj["action"] = "MatchElementText";
                            matchedKeyword = "element text";
                            break;
                        }
                    case string s when s.Contains("switch to frame"):
                        {
                            obj["action"] = "SwithToFrame";
                            matchedKeyword = "switch to frame";
                            break;
                        }
                    case string s when s.Contains("switch to window"):
                        {
                            obj["action"] = "SwitchToWindow";
                            matchedKeyword = "switch to window";
                            break;
                        }
                    case string s when s.Contains("match url text"):
                        {
                            obj["action"] = "MatchURLText";
                            matchedKeyword = "match url text";
                            break;
                        }
                    case string s when s.Contains("url text"):
                        {
                            obj["action"] = "MatchURLText";
                            matchedKeyword = "url text";
                            break;
                        }
                    case string s when s.Contains("url value"):
                        {
                            obj["action"] = "MatchURLText";
                            matchedKeyword = "url value";
                            break;
                        }
                    case string s when s.Contains("match title text"):
                        {
                            obj["action"] = "MatchTitleText";
                            matchedKeyword = "match title text";
                            break;
                        }
                    case string s when s.Contains("browser title"):
                        {
                            obj["action"] = "MatchTitleText";
                            matchedKeyword = "browser title";
                            break;
                        }
                    case string s when s.Contains("get element index"):
                        {
                            obj["action"] = "GetElementIndex";
                            matchedKeyword = "get element index";
                            break;
                        }
                    case string s when s.Contains("element index"):
                        {
                            obj["action"] = "GetElementIndex";
                            matchedKeyword = "element index";
                            break;
                        }
                    case string s when s.Contains("click on dynamic element"):
                        {
                            obj["action"] = "ClickOnDynamicObject";
                            matchedKeyword = "click on dynamic element";
                            break;
                        }
                    case string s when s.Contains("is selected"):
                        {
                            obj["action"] = "IsSelected";
                            matchedKeyword = "is selected";
                            break;
                        }
                    case string s when s.Contains("tab key"):
                        {
                            // Keyboard cases also fill value with the key name, which
                            // AI_ConvertAISteps copies into the step in its default branch.
                            obj["action"] = "KeyBoradAction";
                            matchedKeyword = "tab key";
                            obj["value"] = "TAB";
                            break;
                        }
                    case string s when s.Contains("enter key"):
                        {
                            obj["action"] = "KeyBoradAction";
                            matchedKeyword = "enter key";
                            obj["value"] = "ENTER";
                            break;
                        }
                    case string s when s.Contains("escape key"):
                        {
                            obj["action"] = "KeyBoradAction";
                            matchedKeyword = "escape key";
                            obj["value"] = "escape";
                            break;
                        }
                    case string s when s.Contains("esc key"):
                        {
                            obj["action"] = "KeyBoradAction";
                            matchedKeyword = "esc key";
                            obj["value"] = "escape";
                            break;
                        }
                    // No phrase matched, so control falls through to the single-word checks below.
                    default:
                        isCheckIfNotContains = false;
                        break;
                }
                // Cleared only when neither phrases nor words match, which skips locator
                // extraction.
                bool IsCheckDefaultAction = true;
                    if (!isCheckIfNotContains)
                    {
                        // Words come from the raw step, not the cleaned one, so punctuation stays
                        // attached: "click," does not equal "click".
                        string keyword = stepInfo;
                        keyword = keyword.ToLower();
                        // Splits on spaces only, so words joined by tabs or newlines stay as one
                        // word.
                        string[] words = keyword.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                        // Distinct avoids a duplicate-key exception in ToDictionary. Each word has
                        // no spaces, so key and value are the word itself, and the dictionary only
                        // serves as a presence test.
                        Dictionary<string, string> gettesttypes = words.Distinct().ToDictionary(s => s.Split(new char[] { ' ' })[0], s => s.Split(new char[] { ' ' })[0]);
                        // Branch order sets priority when several words are present: "launch and
                        // click" gives LaunchApplication, and "type then click" gives Click,
                        // because click is tested before type.
                        if (gettesttypes.ContainsKey("launch"))
                        {
                            // matchedKeyword stays empty here, so the locator split below has no keyword
                            // to split on.
                            obj["action"] = "LaunchApplication";
                        }
                        else if (gettesttypes.ContainsKey("click"))
                        {
                            obj["action"] = "Click";
                            matchedKeyword = "click";
                        }
                        else if (gettesttypes.ContainsKey("jsclick"))
                        {
                            obj["action"] = "JSClick";
                            matchedKeyword = "jsclick";
                        }
                        else if (gettesttypes.ContainsKey("gettext"))
                        {
                            obj["action"] = "GetText";
                            matchedKeyword = "gettext";
                        }
                        else if (gettesttypes.ContainsKey("count"))
                        {
                            obj["action"] = "GetElementCount";
                            matchedKeyword = "count";
                        }
                        else if (gettesttypes.ContainsKey("attribute"))
                        {
                            obj["action"] = "GetAttribute";
                            matchedKeyword = "attribute";
                        }
                        else if (gettesttypes.ContainsKey("type"))
                        {
                            obj["action"] = "Type";
                            matchedKeyword = "type";
                        }
                        else if (gettesttypes.ContainsKey("fill"))
                        {
                            obj["action"] = "Type";
                            matchedKeyword = "fill";
                        }
                        else if (gettesttypes.ContainsKey("enter"))
                        {
                            // The phrase "enter key" is caught earlier by the switch, so only a
                            // bare "enter" word reaches this branch and maps to Type.
                            obj["action"] = "Type";
                            matchedKeyword = "enter";
                        }
                        else if (gettesttypes.ContainsKey("select"))
                        {
                            obj["action"] = "SelectByText";
                            matchedKeyword = "select";
                        }
                        else if (gettesttypes.ContainsKey("verify"))
                        {
                            obj["action"] = "Exist";
                            matchedKeyword = "verify";
                        }
                        else if (gettesttypes.ContainsKey("display"))
                        {
                            obj["action"] = "Exist";
                            matchedKeyword = "display";
                        }
                        else if (gettesttypes.ContainsKey("exist"))
                        {
                            obj["action"] = "Exist";
                            matchedKeyword = "exist";
                        }
                        else if (gettesttypes.ContainsKey("rightclick"))
                        {
                            obj["action"] = "RightClick";
                            matchedKeyword = "rightclick";
                        }
                        else if (gettesttypes.ContainsKey("getelementcount"))
                        {
                            obj["action"] = "GetElementCount";
                            matchedKeyword = "getelementcount";
                        }
                        else if (gettesttypes.ContainsKey("elementcount"))
                        {
                            obj["action"] = "GetElementCount";
                            matchedKeyword = "elementcount";
                        }
                        else if (gettesttypes.ContainsKey("getattribute"))
                        {
                            obj["action"] = "GetAttribute";
                            matchedKeyword = "getattribute";
                        }
                        else if (gettesttypes.ContainsKey("selectbyvalue"))
                        {
                            obj["action"] = "SelectByValue";
                            matchedKeyword = "selectbyvalue";
                        }
                        else if (gettesttypes.ContainsKey("selectbyindex"))
                        {
                            obj["action"] = "SelectByIndex";
                            matchedKeyword = "selectbyindex";
                        }
                        else if (gettesttypes.ContainsKey("doubleclick"))
                        {
                            obj["action"] = "DoubleClick";
                            matchedKeyword = "doubleclick";
                        }
                        else if (gettesttypes.ContainsKey("focus"))
                        {
                            obj["action"] = "Focus";
                            matchedKeyword = "focus";
                        }
                        else if (gettesttypes.ContainsKey("waitforelement"))
                        {
                            obj["action"] = "WaitForElement";
                            matchedKeyword = "waitforelement";
                        }
                        else if (gettesttypes.ContainsKey("matchelementtext"))
                        {
                            obj["action"] = "MatchElementText";
                            matchedKeyword = "matchelementtext";
                        }
                        else if (gettesttypes.ContainsKey("elementtext"))
                        {
                            obj["action"] = "MatchElementText";
                            matchedKeyword = "elementtext";
                        }
                        else if (gettesttypes.ContainsKey("switchtoframe"))
                        {
                            obj["action"] = "SwithToFrame";
                            matchedKeyword = "switchtoframe";
                        }
                        else if (gettesttypes.ContainsKey("switchtowindow"))
                        {
                            obj["action"] = "SwitchToWindow";
                            matchedKeyword = "switchtowindow";
                        }
                        else if (gettesttypes.ContainsKey("matchurltext"))
                        {
                            obj["action"] = "MatchURLText";
                            matchedKeyword = "matchurltext";
                        }
                        else if (gettesttypes.ContainsKey("urltext"))
                        {
                            obj["action"] = "MatchURLText";
                            matchedKeyword = "urltext";
                        }
                        else if (gettesttypes.ContainsKey("urlvalue"))
                        {
                            obj["action"] = "MatchURLText";
                            matchedKeyword = "urlvalue";
                        }
                        else if (gettesttypes.ContainsKey("matchtitletext"))
                        {
                            obj["action"] = "MatchTitleText";
                            matchedKeyword = "matchtitletext";
                        }
                        else if (gettesttypes.ContainsKey("titletext"))
                        {
                            obj["action"] = "MatchTitleText";
                            matchedKeyword = "titletext";
                        }
                        else if (gettesttypes.ContainsKey("clickondynamicelement"))
                        {
                            obj["action"] = "ClickOnDynamicObject";
                            matchedKeyword = "clickondynamicelement";
                        }
                        else if (gettesttypes.ContainsKey("getelementindex"))
                        {
                            obj["action"] = "GetElementIndex";
                            matchedKeyword = "getelementindex";
                        }
                        else if (gettesttypes.ContainsKey("elementindex"))
                        {
                            obj["action"] = "GetElementIndex";
                            matchedKeyword = "elementindex";
                        }
                        else if (gettesttypes.ContainsKey("isselected"))
                        {
                            obj["action"] = "IsSelected";
                            matchedKeyword = "isselected";
                        }
                        else if (gettesttypes.ContainsKey("check"))
                        {
                            // Words are compared whole, so the word "uncheck" does not satisfy
                            // this test and still reaches its own branch.
                            obj["action"] = "Check";
                            matchedKeyword = "check";
                        }
                        else if (gettesttypes.ContainsKey("uncheck"))
                        {
                            obj["action"] = "UnCheck";
                            matchedKeyword = "uncheck";
                        }
                        else if (gettesttypes.ContainsKey("highlight"))
                        {
                            obj["action"] = "HighLight";
                            matchedKeyword = "highlight";
                        }
                        else if (gettesttypes.ContainsKey("mouseover"))
                        {
                            obj["action"] = "Mousehover";
                            matchedKeyword = "mouseover";
                        }
                        else if (gettesttypes.ContainsKey("tabkey"))
                        {
                            obj["action"] = "KeyBoradAction";
                            matchedKeyword = "tabkey";
                            obj["value"] = "TAB";
                        }
                        else if (gettesttypes.ContainsKey("enterkey"))
                        {
                            obj["action"] = "KeyBoradAction";
                            matchedKeyword = "enterkey";
                            obj["value"] = "ENTER";
                        }
                        else if (gettesttypes.ContainsKey("escapekey"))
                        {
                            obj["action"] = "KeyBoradAction";
                            matchedKeyword = "escape";
                            obj["value"] = "escape";
                        }
                        else if (gettesttypes.ContainsKey("esckey"))
                        {
                            obj["action"] = "KeyBoradAction";
                            matchedKeyword = "esckey";
                            obj["value"] = "escape";
                        }
                        else
                        {
                            // Unrecognised step: action stays empty and no locator is cut out.
                            obj["action"] = "";
                            matchedKeyword = "";
                            IsCheckDefaultAction = false;
                        }
                    }
                    // Runs for a phrase match or a word match. The word-match path keeps
                    // IsCheckDefaultAction true.
                    if (IsCheckDefaultAction || isCheckIfNotContains)
                    {
                        // Split text is the raw step, lowercased. A phrase found only after
                        // cleaning, such as "get, text" cleaned to "get text", is absent here.
                        // Index [1] then throws, the catch keeps the action, and locatorproperty
                        // stays empty.
                        stepInfo = stepInfo.ToLower().Trim();
                        // Element [1] is the text between the first and second occurrence of the
                        // keyword. Worked example: "Click on the Login button" becomes "click on
                        // the login button"; splitting on "click" gives " on the login button",
                        // and the removals below reduce it to "login".
                        string locatorText = stepInfo.Split(new string[] { matchedKeyword }, StringSplitOptions.None).ToList()[1];
                        // Strips filler words so the locator holds only the element's name. Each
                        // removal includes its leading space.
                        locatorText = locatorText.Replace(" on", "").Replace(" from", "");
                        locatorText = locatorText.Replace(" the", "").Replace(" button", "");
                        locatorText = locatorText.Replace(" link", "").Replace(" textbox", "");
                        locatorText = locatorText.Replace(" listbox", "").Replace(" textbox", "");
                        locatorText = locatorText.Replace(" page", "");
                        locatorText = locatorText.Replace(" section", "");
                        locatorText = locatorText.Trim();
                        obj["locatorproperty"] = locatorText;
                    }
            }
            catch (Exception)
            {
            }
            return obj;
        }

        /// <summary>
        /// Deletes every run of characters other than ASCII letters, digits and the space. For
        /// example, "Click 'Login'!" becomes "Click Login". Underscores, tabs and accented letters
        /// are removed too.
        /// </summary>
        public string fnRemoveSpecialCharacters(string str)
        {
            return Regex.Replace(str, "[^0-9a-zA-Z ]+", "", RegexOptions.Compiled);
        }

        /// <summary>
        /// Expects TestStepItem keyed "1", "2" … in order, each entry holding StepDesc and
        /// optionally testdata. Returns AllTestStep (the generated steps) and TestData (values
        /// keyed by element name). If anything throws, the result is an empty object.
        /// </summary>
        public JObject AI_ConvertAISteps(JObject TestStepItem)
        {
            JObject resObj = new JObject();
            JArray res = new JArray();
            JObject OuputTestDataObj = new JObject();
            JObject OutPutSessionVariableObj = new JObject();
            JObject checkObject = new JObject();
            string stepDescription = "";
            try
            {
                // The repository file must already exist and hold a JSON object. A missing or
                // unparsable file lands in the outer catch before any step is built.
                string path = dirpath + "OR//AI_OR.json";
                string TestDataDirect = System.IO.File.ReadAllText(path);
                // Loaded once per call. SaveElementPropertyinOR adds to this same object, so keys
                // saved by earlier steps are seen by later ones.
                JObject OrJsonFormat = JObject.Parse(TestDataDirect);

                // Numbers the output steps, not the input steps. GetText and GetAttribute each
                // emit two steps. For example, input 1 GetText and input 2 Click yield ids 1, 2
                // and 3.
                int count = 1;
                // Count is the number of entries, so the keys must run from "1" to Count with no
                // gaps.
                for (int i = 0; i < TestStepItem.Count; i++)
                {
                    // A missing key or StepDesc throws a NullReferenceException into the outer
                    // catch. That discards every step, because the result is only assembled after
                    // the loop.
                    stepDescription = TestStepItem[(i + 1).ToString()]["StepDesc"].ToString();
                    JObject outputteststep = new JObject();
                    outputteststep["teststepid"] = count.ToString();
                    outputteststep["stepdescription"] = stepDescription;
                    outputteststep["locator"] = "";
                    outputteststep["exitIfFail"] = "Y";
                    try
                    {
                        // A missing testdata throws on ToString, and the catch below gives the
                        // step an empty value.
                        outputteststep["value"] = TestStepItem[(i + 1).ToString()]["testdata"].ToString();
                    }
                    catch (Exception)
                    {
                        outputteststep["value"] = "";
                    }

                    JObject checkStep = AI_GetStepsDefinition(stepDescription);
                    outputteststep["action"] = checkStep["action"];
                    string ValueofLocator = checkStep["locatorproperty"].ToString();
                    // Builds the shared key used for the repository, test data and session
                    // variables. For example, locator "user name" gives "USERNAME".
                    string keyName = fnRemoveSpecialCharacters(ValueofLocator).Trim().Replace(" ", "").ToUpper();
                    // The default primary XPath matches an element with an attribute containing
                    // the locator. The secondary XPath matches an element whose text contains it.
                    // translate lowercases only ASCII A–Z on the page side, to compare with the
                    // lowercased locator.
                    string PrimaryXpath = "//*[contains(translate(@*, 'ABCDEFGHIJKLMNOPQRSTUVWXYZ', 'abcdefghijklmnopqrstuvwxyz'),'" + ValueofLocator.ToLower() + "')]";//primary
                    string SecondaryXPath = "//*[contains(translate(text(), 'ABCDEFGHIJKLMNOPQRSTUVWXYZ', 'abcdefghijklmnopqrstuvwxyz'),'" + ValueofLocator.ToLower() + "')]"; //secondary

                    // Steps that mention a button look for button text first, then an input under
                    // an element with a matching attribute.
                    if (stepDescription.ToLower().Contains(" button"))
                    {
                        PrimaryXpath = "//button[contains(translate(text(), 'ABCDEFGHIJKLMNOPQRSTUVWXYZ', 'abcdefghijklmnopqrstuvwxyz'),'" + ValueofLocator.ToLower() + "')]";//primary
                        SecondaryXPath = "//*[contains(translate(@*, 'ABCDEFGHIJKLMNOPQRSTUVWXYZ', 'abcdefghijklmnopqrstuvwxyz'),'" + ValueofLocator.ToLower() + "')]/input"; //secondary
                    }

                    // Tested after the button check, so a description naming both a button and a
                    // link ends up with the anchor XPaths.
                    if (stepDescription.ToLower().Contains(" link") || stepDescription.ToLower().Contains(" hyperlink"))
                    {
                        PrimaryXpath = "//a[contains(translate(@*, 'ABCDEFGHIJKLMNOPQRSTUVWXYZ', 'abcdefghijklmnopqrstuvwxyz'),'" + ValueofLocator.ToLower() + "')]";//primary
                        SecondaryXPath = "//a[contains(translate(text(), 'ABCDEFGHIJKLMNOPQRSTUVWXYZ', 'abcdefghijklmnopqrstuvwxyz'),'" + ValueofLocator.ToLower() + "')]";
                    }
                    // Kept from the parsed step even when a case below rewrites the output action.
                    // Its only effect on saving is the blank check in SaveElementPropertyinOR.
                    string action = checkStep["action"].ToString();
                    switch (checkStep["action"].ToString())
                    {
                        // Adds no repository entry. The value is the fixed reference
                        // "c.ApplicationURL" rather than the step's test data.
                        case "LaunchApplication":
                            outputteststep["value"] = "c.ApplicationURL";
                            outputteststep["locatorproperty"] = "";
                            res.Add(outputteststep);
                            count = count + 1;
                            break;

                        case "Type":
                            outputteststep["locatorproperty"] = "";
                            // Reuses a test-data key holding the same value, else a session
                            // variable named keyName. So a field read earlier by GetText or
                            // GetAttribute is filled from "Session.KEY" instead of its own data.
                            JObject TestDataReadFirstValue = CheckValueisPresetinTestDataorSessionvariable(OuputTestDataObj, OutPutSessionVariableObj, outputteststep["value"].ToString(), keyName);
                            if (TestDataReadFirstValue.Count > 0)
                            {
                                outputteststep["value"] = TestDataReadFirstValue["key"].ToString();
                            }
                            else
                            {
                                // A second value for the same key name gets its own key.
                                string dataKey = OuputTestDataObj[keyName] == null ? keyName : keyName + count;
                                OuputTestDataObj.Add(dataKey, outputteststep["value"]);
                                // The "t." prefix matches the form returned for reused keys. For
                                // example, a second distinct value for USERNAME at count 3 is
                                // stored as USERNAME3 and referenced as "t.USERNAME3".
                                outputteststep["value"] = "t." + dataKey;
                            }
                            // With an empty locator, keyName is empty and this becomes "OR.". In
                            // that case SaveElementPropertyinOR also writes nothing.
                            outputteststep["locatorproperty"] = "OR." + keyName;

                            // Type targets an input or textarea under the parent of a label whose
                            // text contains the locator. This replaces the button and link choices
                            // made above.
                            PrimaryXpath = "//label[contains(translate(text(), 'ABCDEFGHIJKLMNOPQRSTUVWXYZ', 'abcdefghijklmnopqrstuvwxyz'),'" + ValueofLocator.ToLower() + "')]/..//input";
                            SecondaryXPath = "//label[contains(translate(text(), 'ABCDEFGHIJKLMNOPQRSTUVWXYZ', 'abcdefghijklmnopqrstuvwxyz'),'" + ValueofLocator.ToLower() + "')]/..//textarea";
                            res.Add(outputteststep);

                            // Saves only if keyName is not already in the repository, so the first
                            // XPaths stored for a key are kept across steps and runs.
                            SaveElementPropertyinOR(keyName, PrimaryXpath, SecondaryXPath, OrJsonFormat, path, action);
                            count++;
                            break;

                        // Handles test data the same way as Type but keeps the general, button or
                        // link XPaths chosen above.
                        case "MatchElementText":
                            outputteststep["locatorproperty"] = "";
                            TestDataReadFirstValue = CheckValueisPresetinTestDataorSessionvariable(OuputTestDataObj, OutPutSessionVariableObj, outputteststep["value"].ToString(), keyName);
                            if (TestDataReadFirstValue.Count > 0)
                            {
                                outputteststep["value"] = TestDataReadFirstValue["key"].ToString();
                            }
                            else
                            {
                                string dataKey = OuputTestDataObj[keyName] == null ? keyName : keyName + count;
                                OuputTestDataObj.Add(dataKey, outputteststep["value"]);
                                outputteststep["value"] = "t." + dataKey;
                            }

                            outputteststep["locatorproperty"] = "OR." + keyName;

                            res.Add(outputteststep);
                            SaveElementPropertyinOR(keyName, PrimaryXpath, SecondaryXPath, OrJsonFormat, path, action);
                            count++;
                            break;

                        // Without test data the step stays an existence check with an empty value.
                        // With test data it becomes a text match against that value.
                        case "Exist":
                            outputteststep["locatorproperty"] = "";
                            if (outputteststep["value"].ToString().Trim() != "")
                            {
                                TestDataReadFirstValue = CheckValueisPresetinTestDataorSessionvariable(OuputTestDataObj, OutPutSessionVariableObj, outputteststep["value"].ToString(), keyName);
                                if (TestDataReadFirstValue.Count > 0)
                                {
                                    outputteststep["value"] = TestDataReadFirstValue["key"].ToString();
                                }
                                else
                                {
                                    string dataKey = OuputTestDataObj[keyName] == null ? keyName : keyName + count;
                                    OuputTestDataObj.Add(dataKey, outputteststep["value"]);
                                    outputteststep["value"] = "t." + dataKey;
                                }
                                outputteststep["action"] = "MatchElementText";
                            }

                            // Points at the label's parent container, with any element holding a
                            // matching attribute as the fallback.
                            PrimaryXpath = "//label[contains(translate(text(), 'ABCDEFGHIJKLMNOPQRSTUVWXYZ', 'abcdefghijklmnopqrstuvwxyz'),'" + ValueofLocator.ToLower() + "')]/..";
                            SecondaryXPath = "//*[contains(translate(@*, 'ABCDEFGHIJKLMNOPQRSTUVWXYZ', 'abcdefghijklmnopqrstuvwxyz'),'" + ValueofLocator.ToLower() + "')]";

                            outputteststep["locatorproperty"] = "OR." + keyName;
                            res.Add(outputteststep);
                            SaveElementPropertyinOR(keyName, PrimaryXpath, SecondaryXPath, OrJsonFormat, path, action);
                            count++;
                            break;

                        // Both select forms store their value as test data. SelectByIndex instead
                        // goes to the default branch and keeps its raw value.
                        case "SelectByText":
                        case "SelectByValue":
                            outputteststep["locatorproperty"] = "";
                            TestDataReadFirstValue = CheckValueisPresetinTestDataorSessionvariable(OuputTestDataObj, OutPutSessionVariableObj, outputteststep["value"].ToString(), keyName);
                            if (TestDataReadFirstValue.Count > 0)
                            {
                                outputteststep["value"] = TestDataReadFirstValue["key"].ToString();
                            }
                            else
                            {
                                string dataKey = OuputTestDataObj[keyName] == null ? keyName : keyName + count;
                                OuputTestDataObj.Add(dataKey, outputteststep["value"]);
                                outputteststep["value"] = "t." + dataKey;
                            }
                            outputteststep["locatorproperty"] = "OR." + keyName;

                            PrimaryXpath = "//label[contains(translate(text(), 'ABCDEFGHIJKLMNOPQRSTUVWXYZ', 'abcdefghijklmnopqrstuvwxyz'),'" + ValueofLocator.ToLower() + "')]/..//select";
                            // The secondary XPath is a select element with an attribute whose
                            // value contains the locator.
                            SecondaryXPath = "//select[.//@*[contains(translate(., 'ABCDEFGHIJKLMNOPQRSTUVWXYZ', 'abcdefghijklmnopqrstuvwxyz'),'" + ValueofLocator.ToLower() + "')]]";

                            res.Add(outputteststep);
                            SaveElementPropertyinOR(keyName, PrimaryXpath, SecondaryXPath, OrJsonFormat, path, action);
                            count++;
                            break;

                        // Reads need no input value. The extra step that follows stores the read
                        // result under Session.KEY.
                        case "GetText":
                            outputteststep["locatorproperty"] = "OR." + keyName;
                            outputteststep["value"] = "";
                            res.Add(outputteststep);
                            SaveElementPropertyinOR(keyName, PrimaryXpath, SecondaryXPath, OrJsonFormat, path, action);
                            count++;

                            JObject mySess = new JObject();
                            // count was already advanced for the read step, so this follow-up gets
                            // the next id.
                            mySess["teststepid"] = count.ToString();
                            mySess["stepdescription"] = "Save value in Session variable.";
                            mySess["locator"] = "";
                            mySess["locatorproperty"] = "";
                            mySess["exitIfFail"] = "Y";
                            mySess["action"] = "SaveYourSessionVariable";
                            mySess["value"] = "Session." + keyName;
                            res.Add(mySess);
                            count++;
                            // Registering the name lets later Type, select or text-match steps for
                            // the same key resolve to this session variable.
                            OutPutSessionVariableObj[keyName] = "";
                            break;

                        // Unlike GetText, the step keeps its raw test data value, which is not
                        // stored in TestData.
                        case "GetAttribute":
                            outputteststep["locatorproperty"] = "OR." + keyName;
                            res.Add(outputteststep);
                            SaveElementPropertyinOR(keyName, PrimaryXpath, SecondaryXPath, OrJsonFormat, path, action);
                            count++;

                            JObject mySess2 = new JObject();
                            mySess2["teststepid"] = count.ToString();
                            mySess2["stepdescription"] = "Save value in Session variable.";
                            mySess2["locator"] = "";
                            mySess2["locatorproperty"] = "";
                            mySess2["exitIfFail"] = "Y";
                            mySess2["action"] = "SaveYourSessionVariable";
                            mySess2["value"] = "Session." + keyName;
                            res.Add(mySess2);

                            OutPutSessionVariableObj[keyName] = "";
                            count++;
                            break;

                        default:
                            // A keyboard step carries its key, and a select-by-index, URL or title
                            // step its test data; every other action carries no value.
                            if (action == "KeyBoradAction")
                            {
                                outputteststep["value"] = checkStep["value"];
                            }
                            else if (action != "SelectByIndex" && action != "MatchURLText" && action != "MatchTitleText")
                            {
                                outputteststep["value"] = "";
                            }
                            // Also reached for an empty action. That step is still emitted with
                            // "OR." plus keyName, but SaveElementPropertyinOR skips it because the
                            // action is blank.
                            outputteststep["locatorproperty"] = "OR." + keyName;
                            res.Add(outputteststep);
                            SaveElementPropertyinOR(keyName, PrimaryXpath, SecondaryXPath, OrJsonFormat, path, action);
                            count++;
                            break;
                    }
                }

                resObj["AllTestStep"] = res;
                // The session variable table stays internal. Only its "Session." references appear
                // in the steps.
                resObj["TestData"] = OuputTestDataObj;
            }
            catch (Exception ex)
            {
                // The message is captured but not returned, so callers only see an empty or
                // partial result.
                var exp = ex.Message;

            }
            return resObj;
        }

        /// <summary>
        /// Returns an unopened connection, or null when neither the given file nor its .xlsx
        /// variant exists. Opening and disposing the connection is left to the caller.
        /// </summary>
        private OleDbConnection ExcelDBConnection(string sExcelNameWithPath)
        {
            // Every local process named EXCEL is ended before the workbook is used, regardless of
            // who started it.
            KillObjectInstances("EXCEL");
            // Connection object to Excel
            OleDbConnection AppConnection = null;

            // Check whether filename exists
            if (!System.IO.File.Exists(sExcelNameWithPath))
            {
                // Check whether filename exists with .xlsx
                sExcelNameWithPath = sExcelNameWithPath.Replace(".xls", ".xlsx");
                // The fallback replaces ".xls" with ".xlsx" in the path. If that file is also
                // missing, null is returned.
                if (!System.IO.File.Exists(sExcelNameWithPath))
                {
                    return AppConnection;
                }
            }
            try
            {
                // Create Connection to Excel Workbook
                AppConnection = new OleDbConnection
                ("Provider=Microsoft.ACE.OLEDB.12.0;Data Source=" + sExcelNameWithPath + ";Extended Properties=Excel 12.0");

            }
            catch (Exception)
            {
                // A constructor failure also yields null.
                return AppConnection;
            }
            return AppConnection;
        }

        /// <summary>
        /// Ends every process with the given name on the local machine. A failure to kill one
        /// process is ignored, and the loop moves on to the rest.
        /// </summary>
        public void KillObjectInstances(string ProcessName)
        {
            Process[] workers = Process.GetProcessesByName(ProcessName);
            if (workers.Length > 0)
            {
                foreach (Process proc in workers)
                {
                    try
                    {
                        proc.Kill();
                    }
                    catch
                    {

                    }
                }
            }
            workers = null;
        }

        /// <summary>
        /// Adds a new key to the repository holding an array of {"Primary":{"XPath":…}} and
        /// {"Secondary":{"XPath":…}}, then writes the whole repository to ORPath. It never changes
        /// an existing key.
        /// </summary>
        public void SaveElementPropertyinOR(string SaveInOR, string PrimaryXpath, string secondaryXPath, JObject OrJsonFormat, string ORPath, string ActionName)
        {
            // A blank action means the step was not recognised, so no entry is recorded.
            if (ActionName.Trim() == "")
            {
                return;
            }
            if (SaveInOR != "")
            {
                // Keys are compared exactly, so "LOGIN" and "Login" would be separate entries.
                // Callers pass uppercased keys.
                bool checkIfKeyExists = OrJsonFormat.ContainsKey(SaveInOR);
                if (checkIfKeyExists == false)
                {
                    try
                    {
                        JObject Primary_XPath = new JObject();
                        Primary_XPath.Add("XPath", PrimaryXpath);
                        JObject Primary_XPathObj = new JObject();
                        Primary_XPathObj.Add("Primary", Primary_XPath);

                        JObject Secondary_XPath = new JObject();
                        Secondary_XPath.Add("XPath", secondaryXPath);
                        JObject Secondary_XPathObj = new JObject();
                        Secondary_XPathObj.Add("Secondary", Secondary_XPath);

                        JArray PropertyValue = new JArray();
                        PropertyValue.Add(Primary_XPathObj);
                        PropertyValue.Add(Secondary_XPathObj);

                        // Added to the shared object before writing. If the write fails, the key
                        // stays in memory and is not retried for the rest of the run.
                        OrJsonFormat.Add(SaveInOR, PropertyValue);

                        // Each new key rewrites the full indented file rather than appending to
                        // it.
                        string jsonOutput = Newtonsoft.Json.JsonConvert.SerializeObject(OrJsonFormat, Newtonsoft.Json.Formatting.Indented);
                        System.IO.File.WriteAllText(ORPath, jsonOutput);
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }
        /// <summary>
        /// Returns {key, value} for the first match, or an empty object, which callers detect with
        /// Count &gt; 0. Test data is searched by value and session variables by name, with test
        /// data taking priority.
        /// </summary>
        public JObject CheckValueisPresetinTestDataorSessionvariable(JObject TestDataItem, JObject SessionVariableItem, string Value, string KeyName)
        {
            JObject res = new JObject();
            // Any key can match, not only KeyName. So two fields typed with the same value share
            // one test-data key, the first stored in insertion order.
            foreach (var item in TestDataItem.Properties())
            {
                // Exact ordinal comparison. Only the incoming value is trimmed, not the stored
                // one.
                if (item.Value.ToString().Equals(Value.Trim()))
                {
                    res.Add("key", "t." + item.Name);
                    res.Add("value", item.Value);
                    return res;
                }
            }

            // Session variables hold no value while converting, so they are found by name only.
            foreach (var item in SessionVariableItem.Properties())
            {
                if (item.Name.ToString().Equals(KeyName.Trim()))
                {
                    res.Add("key", "Session." + item.Name);
                    res.Add("value", item.Value);
                    return res;
                }
            }
            return res;
        }
    }
}
