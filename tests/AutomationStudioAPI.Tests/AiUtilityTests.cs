/*
 * Drives the studio's HTTP API through StudioApi to check how plain-English step descriptions
 * become executable steps, and to check the utility evaluator and the keyword catalogues. Posting
 * to api/aiscript returns the converted steps and their test data, and the server also writes a
 * locator entry per element into AI_OR.json on disk. The tests read and write that same file
 * around each call, so the server and the tests share it as state. The evaluator and catalogue
 * checks only read responses, apart from one custom-function file that is created and then
 * removed.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using Xunit;

namespace AutomationStudioAPI.Tests
{
    /// <summary>AI step conversion, the utilities and the keyword catalogue.</summary>
    public class AiUtilityTests
    {
        /// <summary>
        /// Repository file the conversion merges element keys into; the tests open it directly to
        /// see what the server wrote.
        /// </summary>
        private static readonly string AiOr = StudioApi.Web + "OR/AI_OR.json";

        private static JObject Evaluate(string call)
        {
            // The call text holds parentheses and commas, so it is URL-escaped before it goes into
            // the query string.
            return JObject.Parse(StudioApi.Get("api/evaluator?funcname=" + Uri.EscapeDataString(call)).Text());
        }

        [Fact]
        public void AiConvertsStepsAndAddsTheirKeysToTheRepositoryKeepingOldOnes()
        {
            JObject or = JObject.Parse(File.ReadAllText(AiOr));
            or["AIKEPT"] = new JArray("kept");
            File.WriteAllText(AiOr, or.ToString());

            JObject res = JObject.Parse(StudioApi.PostForm("api/aiscript",
                "{\"1\":{\"StepDesc\":\"Launch application\"},\"2\":{\"StepDesc\":\"Enter AiUser name\",\"testdata\":\"C:\\\\bob\"},"
                + "\"3\":{\"StepDesc\":\"Click AiLogin button\"},\"4\":{\"StepDesc\":\"Get text of AiWelcome\"}}").Text());

            JArray steps = (JArray)res["AllTestStep"];
            // Four steps go in and five come out, because the "Get text of" step is followed by a
            // SaveYourSessionVariable step that stores the text.
            Assert.Equal(5, steps.Count);
            string[] actions = { "LaunchApplication", "Type", "Click", "GetText", "SaveYourSessionVariable" };
            // Keys are the upper-cased words after the keyword: "Enter AiUser name" gives
            // AIUSERNAME, and "Get text of AiWelcome" gives OFAIWELCOME because "of" is kept.
            string[] props = { "", "OR.AIUSERNAME", "OR.AILOGIN", "OR.OFAIWELCOME", "" };
            // Typed values point at test data (t.KEY), launch points at configuration
            // (c.ApplicationURL), and saved text goes to Session.KEY.
            string[] values = { "c.ApplicationURL", "t.AIUSERNAME", "", "", "Session.OFAIWELCOME" };
            for (int i = 0; i < 5; i++)
            {
                JObject step = (JObject)steps[i];
                // The runner reads all seven keys of every step.
                foreach (string key in new[] { "teststepid", "stepdescription", "action", "locator", "locatorproperty", "value", "exitIfFail" })
                {
                    Assert.True(step[key] != null, "step " + (i + 1) + " lacks " + key);
                }
                // Step ids are 1-based strings that follow the output order, not the input keys.
                Assert.Equal((i + 1).ToString(), (string)step["teststepid"]);
                Assert.Equal(actions[i], (string)step["action"]);
                Assert.Equal(props[i], (string)step["locatorproperty"]);
                Assert.Equal(values[i], (string)step["value"]);
            }
            Assert.Equal("C:\\bob", (string)res["TestData"]["AIUSERNAME"]);

            or = JObject.Parse(File.ReadAllText(AiOr));
            Assert.Equal("kept", (string)or["AIKEPT"][0]);
            // translate() lower-cases the label text so it can match 'aiuser name', the lower-case
            // form of the described element.
            Assert.Equal("//label[contains(translate(text(), 'ABCDEFGHIJKLMNOPQRSTUVWXYZ', 'abcdefghijklmnopqrstuvwxyz'),'aiuser name')]/..//input",
                (string)or["AIUSERNAME"][0]["Primary"]["XPath"]);
            // Each key holds a Primary locator at index 0 and a Secondary one at index 1.
            Assert.StartsWith("//button[", (string)or["AILOGIN"][0]["Primary"]["XPath"]);
            Assert.EndsWith("'ailogin')]/input", (string)or["AILOGIN"][1]["Secondary"]["XPath"]);
            Assert.NotNull(or["OFAIWELCOME"][1]["Secondary"]["XPath"]);
        }

        [Fact]
        public void AStepNamingNoKeywordGetsNoActionAndNoRepositoryKey()
        {
            JObject res = JObject.Parse(StudioApi.PostForm("api/aiscript",
                "{\"1\":{\"StepDesc\":\"Wonder about AiSky\",\"testdata\":\"blue\"}}").Text());

            JObject step = (JObject)res["AllTestStep"][0];
            Assert.Equal("", (string)step["action"]);
            Assert.Equal("", (string)step["value"]);
            // Without a keyword nothing is typed, so the testdata "blue" is dropped and no
            // repository entry is created.
            Assert.Empty((JObject)res["TestData"]);
            Assert.Null(JObject.Parse(File.ReadAllText(AiOr))["ABOUTAISKY"]);
        }

        [Fact]
        public void StepsKeepTheirKeysDataAndRepeatsAndABrokenBodyIsAnswered()
        {
            JObject res = JObject.Parse(StudioApi.PostForm("api/aiscript",
                "{\"1\":{\"StepDesc\":\"Select by index AiCountry\",\"testdata\":\"2\"},\"2\":{\"StepDesc\":\"Press tab key on AiName\"},"
                + "\"3\":{\"StepDesc\":\"Match title text\",\"testdata\":\"Home Page\"},\"4\":{\"StepDesc\":\"Switch to frame AiMain\"},"
                + "\"5\":{\"StepDesc\":\"Enter AiPass\",\"testdata\":\"a\"},\"6\":{\"StepDesc\":\"Enter AiPass\",\"testdata\":\"b\"},"
                + "\"7\":{\"StepDesc\":\"Get text of AiHi\"},\"8\":{\"StepDesc\":\"Get text of AiHi\"}}").Text());

            JArray steps = (JArray)res["AllTestStep"];
            // Eight steps give ten values because both Get text steps gain a save step. The
            // repeated "Enter AiPass" at step 6 gets the key AIPASS6 (key plus step number), while
            // the repeated read keeps Session.OFAIHI.
            Assert.Equal(new[] { "2", "TAB", "Home Page", "", "t.AIPASS", "t.AIPASS6", "", "Session.OFAIHI", "", "Session.OFAIHI" }, steps.Select(s => (string)s["value"]));
            // Index 3 is step 4, the frame switch; the action name is compared exactly as the
            // server spells it.
            Assert.Equal("SwithToFrame", (string)steps[3]["action"]);
            // The repeat's data is stored under its suffixed key, so "b" does not overwrite the
            // "a" held by AIPASS.
            Assert.Equal("b", (string)res["TestData"]["AIPASS6"]);

            // A body cut off mid-object is answered with a servermessage instead of a converted
            // script.
            Assert.StartsWith("Unable to convert the steps", (string)JObject.Parse(StudioApi.PostForm("api/aiscript", "{\"1\":").Text())["servermessage"]);
        }

        [Fact]
        public void EvaluatorCallsUtilitiesAndTheCatalogueListsThem()
        {
            JObject random = Evaluate("utility.GenerateRandomNumber(100,999)");
            Assert.Equal("Pass", (string)random["status"]);
            // The accepted range stops at 998, so the upper argument 999 is treated as exclusive.
            Assert.InRange(int.Parse((string)random["message"]), 100, 998);

            JObject date = Evaluate("utility.SelectFutureDate(2,yyyy-MM-dd)");
            Assert.Equal(DateTime.Now.AddDays(2).ToString("yyyy-MM-dd"), (string)date["message"]);

            JObject email = Evaluate("utility.GenerateEmail()");
            // The address is the fixed prefix followed by exactly 14 digits.
            Assert.Matches(new Regex(@"^QAAutomator\d{14}@test\.com$"), (string)email["message"]);

            // utilityid=1 lists utility signatures as property values, and that is where the
            // checks look.
            JObject utilities = JObject.Parse(StudioApi.Get("api/customfunction?utilityid=1").Text());
            Assert.Contains("Image_comparison(Image1,Image2,AcceptancePerctange)", utilities.PropertyValues().Values<string>());
            Assert.Contains("SelectFutureDate(nextday,DateTemplate)", utilities.PropertyValues().Values<string>());

            JObject keywords = JObject.Parse(StudioApi.Get("api/customfunction?actionname=x").Text());
            Assert.Equal("SaveYourSessionVariable", (string)keywords["SaveYourSessionVariable"]);
            // The folder may not exist yet; the file is removed before the asserts, so a failing
            // assert does not leave it behind.
            Directory.CreateDirectory(StudioApi.Web + "CustomFunction");
            File.WriteAllText(StudioApi.Web + "CustomFunction/AiFn.json", "{}");
            JObject actions = JObject.Parse(StudioApi.Get("api/testscript?actionname=x").Text());
            File.Delete(StudioApi.Web + "CustomFunction/AiFn.json");
            Assert.Equal("Click", (string)actions["Click"]);
            // A file's name without its .json extension joins the built-in actions, with the key
            // equal to the value.
            Assert.Equal("AiFn", (string)actions["AiFn"]);
        }

        [Fact]
        public void EvaluatorFailsOnAnUnknownUtilityOrTooManyArguments()
        {
            // An unknown name and a call with too many arguments both get the same failure
            // message.
            foreach (string call in new[] { "utility.AiNoSuchFn()", "utility.GenerateRandomNumber(1,2,3)" })
            {
                JObject res = Evaluate(call);
                Assert.Equal("Fail", (string)res["status"]);
                Assert.Equal("Please pass the correct utility function with correct argument.", (string)res["message"]);
            }
        }
    }
}
