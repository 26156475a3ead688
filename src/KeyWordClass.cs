using System;
using System.Collections.Generic;
using System.Threading;
using OpenQA.Selenium;
using OpenQA.Selenium.Interactions;
using OpenQA.Selenium.Support.UI;
using Newtonsoft.Json.Linq;

namespace AutomationStudioAPI
{
    public class KeyWordClass : GenericClass
    { 
        //declare variable to handle web browser name and enviornment application url
        public static string Browsername = "";
        public static string ApplicationURl = "";

        /// <summary>
        /// Launches the application.
        /// </summary>
        /// <param name="driver">The driver.</param>
        /// <param name="element">The element.</param>
        /// <param name="Locator">The locator.</param>
        /// <param name="appValue"></param>
        /// <returns></returns>
        public JObject LaunchApplication(IWebDriver driver, IWebElement element, By Locator, string appValue)
        {
            JObject functionStatus = new JObject();
            functionStatus["SelError"] = "";
            functionStatus["status"] = "Pass";

            //declare dictionary object to set variable which we will save in reporting
            JObject dictTestParameters = new JObject();

            functionStatus["message"] = appValue;
            functionStatus["dictTestParameters"] = dictTestParameters;
            //start working on keyword

            try
            {
                driver.Navigate().GoToUrl(appValue);
                // Inner try keeps a missing popup link from failing the launch: any error after
                // navigation, including a page-load wait failure, is swallowed and the step still
                // passes.
                try
                {
                    WaitForPageLoad(driver);
                    // Fixed pause after the load wait so the popup has time to appear before the
                    // lookup; removing it can make the link search run before the popup renders.
                    Thread.Sleep(3000);
                    // Dismisses the optional popup by its visible link text; the XPath text must
                    // match the page exactly.
                    driver.FindElement(By.XPath("//a[contains(text(),'No, thanks!')]")).Click();
                }
                catch (Exception)
                {
                    //no popup
                }
               
            }
            catch (Exception ex)
            {
                // Only a failure of GoToUrl itself reaches this handler.
                functionStatus["SelError"] = "Unable To <b>Navigate</b> application URL because of - " + ex.Message;
                functionStatus["status"] = "Fail";
            }
            return functionStatus;

        }//end of the LaunchApplication


        /// <summary>
        /// Clicks the specified driver.
        /// </summary>
        /// <param name="driver">The driver.</param>
        /// <param name="element">The element.</param>
        /// <param name="Locator">The locator.</param>
        /// <param name="appValue"></param>
        /// <returns></returns>
        public JObject Click(IWebDriver driver, IWebElement element, By Locator, string appValue)
        {
            JObject functionStatus = new JObject();
            functionStatus["SelError"] = "";
            functionStatus["status"] = "Pass";

            //declare dictionary object to set variable which we will save in reporting
            JObject dictTestParameters = new JObject();

            functionStatus["dictTestParameters"] = dictTestParameters;
            functionStatus["message"] = appValue;

            GenericClass genclass = new GenericClass();



            try
            {
                element.Click();
                // Waiting for load after the click lets a click that triggers navigation finish
                // before the next step; the 3 second sleep adds a fixed margin on top.
                genclass.WaitForPageLoad(driver);
                
                Thread.Sleep(3000);

            }
            catch (Exception ex)
            {
                functionStatus["SelError"] = "Unable to perform <b>click</b> action because of " + ex.Message;
                functionStatus["status"] = "Fail";
            }

            //returning control to framework
            return functionStatus;

        }//end of the function Click

        /// <summary>
        /// Jsclicks the specified driver.
        /// </summary>
        /// <param name="driver">The driver.</param>
        /// <param name="element">The element.</param>
        /// <param name="Locator">The locator.</param>
        /// <param name="appValue"></param>
        /// <returns></returns>
        public JObject JSClick(IWebDriver driver, IWebElement element, By Locator, string appValue)
        {
            JObject functionStatus = new JObject();
            functionStatus["SelError"] = "";
            functionStatus["status"] = "Pass";

            //declare dictionary object to set variable which we will save in reporting
            JObject dictTestParameters = new JObject();

            functionStatus["dictTestParameters"] = dictTestParameters;
            functionStatus["message"] = appValue;

            GenericClass genclass = new GenericClass();

            try
            {
                IJavaScriptExecutor js = (IJavaScriptExecutor)driver;
                // Focus is set before the scripted click so handlers that depend on focus see the
                // same state as a real click; the script click also bypasses overlay and
                // visibility checks done by a native click.
                js.ExecuteScript("arguments[0].focus();", element);
                js.ExecuteScript("arguments[0].click();", element);
                genclass.WaitForPageLoad(driver);

            }
            catch (Exception ex)
            {

                functionStatus["SelError"] = "Unable to perform <b>JSclick</b> action because of " + ex.Message;
                functionStatus["status"] = "Fail";
            }
            //returning control to framework
            return functionStatus;

        }//end of the function JSClick

        /// <summary>
        /// Types the specified driver.
        /// </summary>
        /// <param name="driver">The driver.</param>
        /// <param name="element">The element.</param>
        /// <param name="Locator">The locator.</param>
        /// <param name="appValue"></param>
        /// <returns></returns>
        public JObject Type(IWebDriver driver, IWebElement element, By Locator, string appValue)
        {
            JObject functionStatus = new JObject();
            //declare dictionary object to set variable which we will save in reporting
            JObject dictTestParameters = new JObject();

            functionStatus["SelError"] = "";
            functionStatus["status"] = "Pass";
            functionStatus["dictTestParameters"] = dictTestParameters;

            try
            {
                //code to do clear text box data before typing any value
                element.Clear();

                //actual line to type data in text box
                element.SendKeys(appValue);

                // code to save the run time text/Value property   
                dictTestParameters["Test-Data"] = appValue;
                functionStatus["dictTestParameters"] = dictTestParameters;
                functionStatus["message"] = appValue;


            }
            catch (Exception ex)
            {

                functionStatus["SelError"] = "Unable to perform <b>Type</b> action because of " + ex.Message;
                functionStatus["status"] = "Fail";
            }




            //returning control to framework
            return functionStatus;


        }//end of type keyword

        /// <summary>
        /// Gets the text.
        /// </summary>
        /// <param name="driver">The driver.</param>
        /// <param name="element">The element.</param>
        /// <param name="Locator">The locator.</param>
        /// <param name="appValue"></param>
        /// <returns></returns>
        public JObject GetText(IWebDriver driver, IWebElement element, By Locator, string appValue)
        {
            JObject functionStatus = new JObject();
            functionStatus["SelError"] = "";
            functionStatus["status"] = "Pass";

            //declare dictionary object to set variable which we will save in reporting
            JObject dictTestParameters = new JObject();

            functionStatus["dictTestParameters"] = dictTestParameters;

            try
            {
                string ElementText = element.Text;
                //save value in report
                dictTestParameters["Element-Text"] = ElementText;
                functionStatus["dictTestParameters"] = dictTestParameters;
                functionStatus["message"] = ElementText;

            }
            catch (Exception ex)
            {
                functionStatus["SelError"] = "Unable to perform </b>GetText</b> action because of " + ex.Message;
                functionStatus["status"] = "Fail";
            }
            //returning control
            return functionStatus;

        }//end of function

        /// <summary>
        /// Gets the element count.
        /// </summary>
        /// <param name="driver">The driver.</param>
        /// <param name="element">The element.</param>
        /// <param name="Locator">The locator.</param>
        /// <param name="appValue"></param>
        /// <returns></returns>
        public JObject GetElementCount(IWebDriver driver, IWebElement element, By Locator, string appValue)
        {
            JObject functionStatus = new JObject();
            functionStatus["SelError"] = "";
            functionStatus["status"] = "Pass";
            //declare dictionary object to set variable which we will save in reporting
            JObject dictTestParameters = new JObject();

            functionStatus["dictTestParameters"] = dictTestParameters;

            try
            {
                // start working on keyword 
                IList<IWebElement> elements = driver.FindElements(Locator);
                int elementCount = elements.Count;

                //save value
                dictTestParameters["Element-Count"] = elementCount;
                functionStatus["dictTestParameters"] = dictTestParameters;
                functionStatus["message"] = elementCount;


            }
            catch (Exception ex)
            {
                functionStatus["SelError"] = "Unable to perform </b>FindElements</b> action because of " + ex.Message;
                functionStatus["status"] = "Fail";
            }
            //returning control
            return functionStatus;

        }//end of function

        /// <summary>
        /// Gets the attribute.
        /// </summary>
        /// <param name="driver">The driver.</param>
        /// <param name="element">The element.</param>
        /// <param name="Locator">The locator.</param>
        /// <param name="appValue"></param>
        /// <returns></returns>
        public JObject GetAttribute(IWebDriver driver, IWebElement element, By Locator, string appValue)
        {
            JObject functionStatus = new JObject();
            functionStatus["SelError"] = "";
            functionStatus["status"] = "Pass";
            //declare dictionary object to set variable which we will save in reporting
            JObject dictTestParameters = new JObject();

            functionStatus["dictTestParameters"] = dictTestParameters;


            try
            {
                string attributeValue = element.GetAttribute(appValue);
                // GetAttribute can return null for an absent attribute; it is normalised to an
                // empty string so the report and message never hold null.
                if (string.IsNullOrEmpty(attributeValue))
                {
                    attributeValue = "";
                }
                //save all values for reporting
                dictTestParameters["AttributeName"] = appValue;
                dictTestParameters["AttributeValue"] = attributeValue;
                functionStatus["dictTestParameters"] = dictTestParameters;
                functionStatus["message"] = attributeValue;


            }
            catch (Exception ex)
            {

                functionStatus["SelError"] = "Unable to perform </b>GetAttribute</b> action for Property '" + appValue + "' because of " + ex.Message;
                functionStatus["status"] = "Fail";

            }
            //returning control to framework
            return functionStatus;

        }//end of function

        /// <summary>
        /// Exists the specified driver.
        /// </summary>
        /// <param name="driver">The driver.</param>
        /// <param name="element">The element.</param>
        /// <param name="Locator">The locator.</param>
        /// <param name="appValue"></param>
        /// <returns></returns>
        public JObject Exist(IWebDriver driver, IWebElement element, By Locator, string appValue)
        {
            JObject functionStatus = new JObject();
            functionStatus["SelError"] = "";
            functionStatus["status"] = "Pass";

            //declare dictionary object to set variable which we will save in reporting
            JObject dictTestParameters = new JObject();

            functionStatus["dictTestParameters"] = dictTestParameters;

            functionStatus["message"] = appValue;

            try
            {
                //start action on object
                bool iselementpresent = element.Displayed;
                if (!iselementpresent)
                {
                    functionStatus["SelError"] = "Element is not exist on the page.";
                    functionStatus["status"] = "Fail";
                }
            }
            catch (Exception ex)
            {
                functionStatus["SelError"] = "Unable to perform <b>Exist</b> action because of " + ex.Message;
                functionStatus["status"] = "Fail";
            }


            //returning control to framework
            return functionStatus;

        }//end of funtion


        /// <summary>
        /// Rights the click.
        /// </summary>
        /// <param name="driver">The driver.</param>
        /// <param name="element">The element.</param>
        /// <param name="Locator">The locator.</param>
        /// <param name="appValue"></param>
        /// <returns></returns>
        public JObject RightClick(IWebDriver driver, IWebElement element, By Locator, string appValue)
        {
            JObject functionStatus = new JObject();
            functionStatus["SelError"] = "";
            functionStatus["status"] = "Pass";
            //declare dictionary object to set variable which we will save in reporting
            JObject dictTestParameters = new JObject();

            functionStatus["dictTestParameters"] = dictTestParameters;
            functionStatus["message"] = appValue;

            try
            {
                Actions action = new Actions(driver);
                action.ContextClick(element).Perform();
            }
            catch (Exception ex)
            {
                functionStatus["SelError"] = "Unable to perform </b>RightClick</b> action because of " + ex.Message;
                functionStatus["status"] = "Fail";
            }

            //returning control to framework
            return functionStatus;

        }//end of function

        /// <summary>
        /// selects the by text.
        /// </summary>
        /// <param name="driver">The driver.</param>
        /// <param name="element">The element.</param>
        /// <param name="Locator">The locator.</param>
        /// <param name="appValue"></param>
        /// <returns></returns>
        public JObject SelectByText(IWebDriver driver, IWebElement element, By Locator, string appValue)
        {
            JObject functionStatus = new JObject();
            functionStatus["SelError"] = "";
            functionStatus["status"] = "Pass";


            //declare dictionary object to set variable which we will save in reporting
            JObject dictTestParameters = new JObject();

            functionStatus["dictTestParameters"] = dictTestParameters;


            try
            {
                //start action on object.
                SelectElement select = new SelectElement(element);
                // The false argument asks for an exact visible-text match rather than partial
                // matching.
                select.SelectByText(appValue, false);
                //save and send data via dicti
                dictTestParameters["Test-Data"] = appValue;
                functionStatus["dictTestParameters"] = dictTestParameters;
                functionStatus["message"] = appValue;



            }
            catch (Exception ex)
            {

                functionStatus["SelError"] = "Unable to perform <b>SelectByText</b> action because of " + ex.Message;
                functionStatus["status"] = "Fail";
            }



            //returning control to framework
            return functionStatus;

        }//end of funtion

        /// <summary>
        /// selects the by value.
        /// </summary>
        /// <param name="driver">The driver.</param>
        /// <param name="element">The element.</param>
        /// <param name="Locator">The locator.</param>
        /// <param name="appValue"></param>
        /// <returns></returns>
        public JObject SelectByValue(IWebDriver driver, IWebElement element, By Locator, string appValue)
        {
            JObject functionStatus = new JObject();
            functionStatus["SelError"] = "";
            functionStatus["status"] = "Pass";


            //declare dictionary object to set variable which we will save in reporting
            JObject dictTestParameters = new JObject();

            functionStatus["dictTestParameters"] = dictTestParameters;


            try
            {
                //start action on object.
                SelectElement select = new SelectElement(element);
                select.SelectByValue(appValue);


                //save value for rpeorting
                dictTestParameters["Test-Data"] = appValue;
                functionStatus["dictTestParameters"] = dictTestParameters;
                functionStatus["message"] = appValue;

            }
            catch (Exception ex)
            {

                functionStatus["SelError"] = "Unable to perform </b>SelectByValue</b> action because of " + ex.Message;
                functionStatus["status"] = "Fail";
            }

            //returning control to framework
            return functionStatus;

        }//end of function select by value

        /// <summary>
        /// Selects the by index.
        /// </summary>
        /// <param name="driver">The driver.</param>
        /// <param name="element">The element.</param>
        /// <param name="Locator">The locator.</param>
        /// <param name="appValue"></param>
        /// <returns></returns>
        public JObject SelectByIndex(IWebDriver driver, IWebElement element, By Locator, string appValue)
        {
            JObject functionStatus = new JObject();
            functionStatus["SelError"] = "";
            functionStatus["status"] = "Pass";


            //declare dictionary object to set variable which we will save in reporting
            JObject dictTestParameters = new JObject();

            functionStatus["dictTestParameters"] = dictTestParameters;

            try
            {
                SelectElement select = new SelectElement(element);
                // appValue must be a zero-based integer index; a non-numeric value throws in
                // Convert and is reported as Fail, as is an out-of-range index.
                select.SelectByIndex(Convert.ToInt32(appValue));
                //save and send data via dictioanry
                dictTestParameters["Test-index"] = appValue;
                functionStatus["dictTestParameters"] = dictTestParameters;
                functionStatus["message"] = appValue;

            }
            catch (Exception ex)
            {
                functionStatus["SelError"] = "Unable to perform <b>SelectByIndex</b> action because of " + ex.Message;
                functionStatus["status"] = "Fail";

            }

            //returning control to framework
            return functionStatus;

        }//end of function

        /// <summary>
        /// Doubles the click.
        /// </summary>
        /// <param name="driver">The driver.</param>
        /// <param name="element">The element.</param>
        /// <param name="Locator">The locator.</param>
        /// <param name="appValue"></param>
        /// <returns></returns>
        public JObject DoubleClick(IWebDriver driver, IWebElement element, By Locator, string appValue)
        {
            JObject functionStatus = new JObject();
            functionStatus["SelError"] = "";
            functionStatus["status"] = "Pass";

            //declare dictionary object to set variable which we will save in reporting
            JObject dictTestParameters = new JObject();

            functionStatus["dictTestParameters"] = dictTestParameters;
            functionStatus["message"] = appValue;


            try
            {

                Actions action = new Actions(driver);
                action.DoubleClick(element).Perform();
            }
            catch (Exception ex)
            {

                functionStatus["SelError"] = "Unable to perform </b>DoubleClick</b> action because of " + ex.Message;
                functionStatus["status"] = "Fail";
            }



            //returning control to framework
            return functionStatus;

        }//end of function

        //Focus on web element(ex-:mouseover)
        /// <summary>
        /// Focuses the specified driver.
        /// </summary>
        /// <param name="driver">The driver.</param>
        /// <param name="element">The element.</param>
        /// <param name="Locator">The locator.</param>
        /// <param name="appValue"></param>
        /// <returns></returns>
        public JObject Focus(IWebDriver driver, IWebElement element, By Locator, string appValue)
        {
            JObject functionStatus = new JObject();
            functionStatus["SelError"] = "";
            functionStatus["status"] = "Pass";

            //declare dictionary object to set variable which we will save in reporting
            JObject dictTestParameters = new JObject();

            functionStatus["dictTestParameters"] = dictTestParameters;
            functionStatus["message"] = appValue;


            try
            {

                Actions action = new Actions(driver);
                action.MoveToElement(element).Build().Perform();
            }
            catch (Exception ex)
            {
                functionStatus["SelError"] = "Unable to perform <b>Focus</b> action because of " + ex.Message;
                functionStatus["status"] = "Fail";
            }


            //returning control to framework
            return functionStatus;

        }//end of function

        /// <summary>
        /// Keies the borad action.
        /// </summary>
        /// <param name="driver">The driver.</param>
        /// <param name="element">The element.</param>
        /// <param name="Locator">The locator.</param>
        /// <param name="appValue"></param>
        /// <returns></returns>
        public JObject KeyBoradAction(IWebDriver driver, IWebElement element, By Locator, string appValue)
        {
            JObject functionStatus = new JObject();
            functionStatus["SelError"] = "";
            functionStatus["status"] = "Pass";

            //declare dictionary object to set variable which we will save in reporting
            JObject dictTestParameters = new JObject();
            functionStatus["dictTestParameters"] = dictTestParameters;
            functionStatus["message"] = appValue;


            Actions action = new Actions(driver);
            IJavaScriptExecutor executor = (IJavaScriptExecutor)driver;

            // A null appValue makes ToLower throw inside the try, which is reported as Fail.
            try
            {
                // The key name is matched lower-cased with all spaces removed, so "Arrow Down" and
                // "arrowdown" both hit the same case. Unknown names fall through with no key sent
                // and still report Pass.
                switch (appValue.ToLower().Trim().Replace(" ", ""))
                {
                    case "tab":
                        element.SendKeys(Keys.Tab);
                        break;
                    case "enter":
                        element.SendKeys(Keys.Enter);
                        break;
                    case "arrowdown":
                        element.SendKeys(Keys.ArrowDown);
                        break;
                    case "arrowleft":
                        element.SendKeys(Keys.ArrowLeft);
                        break;
                    case "arrowright":
                        element.SendKeys(Keys.ArrowRight);
                        break;
                    case "arrowup":
                        element.SendKeys(Keys.ArrowUp);
                        break;
                    case "backspace":
                        element.SendKeys(Keys.Backspace);
                        break;
                    case "escape":
                        element.SendKeys(Keys.Escape);
                        break;
                    case "shift":
                        element.SendKeys(Keys.Shift);
                        break;
                    case "pageup":
                        element.SendKeys(Keys.PageUp);
                        break;
                    case "pagedown":
                        element.SendKeys(Keys.PageDown);
                        break;


                }
            }
            catch (Exception ex)
            {

                functionStatus["SelError"] = "Unable to perform 'KeyBoradAction-<b>" + appValue + "</b> action because of " + ex.Message;
                functionStatus["status"] = "Fail";
            }

            //returning control to frmaework
            return functionStatus;

        }//end of function key borad action

        /// <summary>
        /// waits for element.
        /// </summary>
        /// <param name="driver">The driver.</param>
        /// <param name="element">The element.</param>
        /// <param name="Locator">The locator.</param>
        /// <param name="appValue"></param>
        /// <returns></returns>
        public JObject WaitForElement(IWebDriver driver, IWebElement element, By Locator, string appValue)
        {
            int wait = 10;

            JObject functionStatus = new JObject();
            functionStatus["SelError"] = "";
            functionStatus["status"] = "Pass";


            //declare dictionary object to set variable which we will save in reporting
            JObject dictTestParameters = new JObject();

            functionStatus["dictTestParameters"] = dictTestParameters;
            // Blank or "NA" means use the 15 second default; the initial value 10 above is always
            // overwritten by the conversion below.
            if(appValue.Trim() == "" || appValue.Trim() == "NA")
            {
                appValue = "15";

            }
            functionStatus["message"] = appValue;

            //working on keyword

            try
            {
                // A non-numeric appValue throws here and becomes a Fail result. Trim is only used
                // in the test above; " 20 " still converts because Convert.ToInt32 accepts
                // surrounding white space.
                wait = Convert.ToInt32(appValue);
                //setup location wait. -> Better to wait for an element to be visible
                WebDriverWait webwait = new WebDriverWait(driver, TimeSpan.FromSeconds(wait));
                // Waits by Locator rather than using the passed element, so the condition is
                // re-evaluated against fresh lookups until visible or the timeout expires.
                webwait.Until(ExpectedConditions.ElementIsVisible(Locator));
                // Extra fixed pause after visibility; each WaitForElement step costs at least two
                // seconds even when the element is already shown.
                Thread.Sleep(2000);
            }
            catch (Exception ex)
            {

                functionStatus["SelError"] = "Unable to perform <b>WaitForElement</b>-'" + appValue + " action because of " + ex.Message;
                functionStatus["status"] = "Fail";
            }



            //returning control to framework
            return functionStatus;

        }//end of the function

        /// <summary>
        /// Matches the element text.
        /// </summary>
        /// <param name="driver">The driver.</param>
        /// <param name="element">The element.</param>
        /// <param name="Locator">The locator.</param>
        /// <param name="appValue"></param>
        /// <returns></returns>
        public JObject MatchElementText(IWebDriver driver, IWebElement element, By Locator, string appValue)
        {
            JObject functionStatus = new JObject();
            functionStatus["SelError"] = "";
            functionStatus["status"] = "Pass";


            //declare dictionary object to set variable which we will save in reporting
            JObject dictTestParameters = new JObject();

            functionStatus["dictTestParameters"] = dictTestParameters;

            try
            {
                string ptext = element.Text;
                // Passes when the element text contains appValue ignoring case and outer spaces,
                // not only on equality; an empty appValue always passes.
                if (ptext.ToLower().Trim().Contains(appValue.ToLower().Trim()))
                {
                    dictTestParameters["Run-Time-Element-text"] = ptext;
                    dictTestParameters["User-Test-Data"] = appValue;
                    functionStatus["dictTestParameters"] = dictTestParameters;

                    functionStatus["message"] = appValue;

                }
                else
                {
                    functionStatus["SelError"] = "Application <b>" + ptext + "</b> is not matched with given Text value <b>" + appValue + "</b>.";
                    functionStatus["status"] = "Fail";

                }

            }
            catch (Exception ex)
            {
                functionStatus["SelError"] = "Unable to perform <b>MatchElementText</b> action because of " + ex.Message;
                functionStatus["status"] = "Fail";

            }
            return functionStatus;

        }//end of function

        /// <summary>
        /// Saves the your session variable.
        /// </summary>
        /// <param name="driver">The driver.</param>
        /// <param name="element">The element.</param>
        /// <param name="Locator">The locator.</param>
        /// <param name="appValue"></param>
        /// <returns></returns>
        public JObject SaveYourSessionVariable(IWebDriver driver, IWebElement element, By Locator, string appValue)
        {
            JObject functionStatus = new JObject();
            functionStatus["status"] = "Pass";
            functionStatus["SelError"] = "";

            //declare dictionary object to set variable which we will save in reporting
            JObject dictTestParameters = new JObject();
            // Nothing here can throw for normal input; the handler only formats a Fail result, and
            // appValue is stored verbatim for reporting.
            try
            {
                dictTestParameters["Variable-Value"] = appValue;
                functionStatus["dictTestParameters"] = dictTestParameters;
                functionStatus["message"] = appValue;




            }
            catch (Exception ex)
            {

                functionStatus["SelError"] = "SaveYourSessionVariable function argument is not Passed in correct way." + ex.Message;
                functionStatus["status"] = "Fail";
            }
            return functionStatus;


        }//end of the function

        /// <summary>
        /// Switches to frame.
        /// </summary>
        /// <param name="driver">The driver.</param>
        /// <param name="element">The element.</param>
        /// <param name="Locator">The locator.</param>
        /// <param name="appValue"></param>
        /// <returns></returns>
        public JObject SwithToFrame(IWebDriver driver, IWebElement element, By Locator, string appValue)
        {
            JObject functionStatus = new JObject();
            functionStatus["SelError"] = "";
            functionStatus["status"] = "Pass";
            functionStatus["message"] = appValue;

            //declare dictionary object to set variable which we will save in reporting
            JObject dictTestParameters = new JObject();

            functionStatus["dictTestParameters"] = dictTestParameters;


            // SWith to frame and start acting to frame.
            try
            {

                // Switches using the located element; the driver stays in that frame for all later
                // steps until another switch is made.
                driver.SwitchTo().Frame(element);


            }
            catch (Exception ex)
            {
                functionStatus["SelError"] = "Unable to perform <b>SwithToFrame</b> action because of " + ex.Message;
                functionStatus["status"] = "Fail";
            }
            //returning control to framework
            return functionStatus;

        }//end of function

        /// <summary>
        /// Switches to a window.
        /// </summary>
        /// <param name="driver">The driver.</param>
        /// <param name="element">The element.</param>
        /// <param name="Locator">The locator.</param>
        /// <param name="appValue"></param>
        /// <returns></returns>
        public JObject SwitchToWindow(IWebDriver driver, IWebElement element, By Locator, string appValue)
        {
            JObject functionStatus = new JObject();
            functionStatus["SelError"] = "";
            functionStatus["status"] = "Pass";

            //declare dictionary object to set variable which we will save in reporting
            JObject dictTestParameters = new JObject();

            functionStatus["dictTestParameters"] = dictTestParameters;
            functionStatus["message"] = appValue;

            // "NA" selects the first handle (index 0). Any other non-numeric value or an index
            // beyond the open windows throws and is reported as Fail.
            if (appValue == "NA")
            {
                appValue = "0";
            }

            try
            {  //switch to new window.
                // WindowHandles order is the driver's order; index 1 is normally the first window
                // opened after the original, but the code relies on that ordering only by
                // position.
                driver.SwitchTo().Window(driver.WindowHandles[Convert.ToInt32(appValue)].ToString());
            }
            catch (Exception ex)
            {
                functionStatus["SelError"] = "Unable to perform <b>SwitchToWindow</b> action because of " + ex.Message;
                functionStatus["status"] = "Fail";
            }



            //returning control to Test-Engine framework
            return functionStatus;

        }//end of function switch to window

        /// <summary>
        /// Matches the URL text.
        /// </summary>
        /// <param name="driver">The driver.</param>
        /// <param name="element">The element.</param>
        /// <param name="Locator">The locator.</param>
        /// <param name="appValue"></param>
        /// <returns></returns>
        public JObject MatchURLText(IWebDriver driver, IWebElement element, By Locator, string appValue)
        {
            JObject functionStatus = new JObject();
            functionStatus["SelError"] = "";
            functionStatus["status"] = "Pass";


            //declare dictionary object to set variable which we will save in reporting
            JObject dictTestParameters = new JObject();

            functionStatus["dictTestParameters"] = dictTestParameters;
            try
            {
                functionStatus["message"] = appValue;

                String brwUrl = driver.Url;
                // Containment check, case-insensitive and trimmed, so a fragment of the URL is
                // enough to pass.
                if (brwUrl.ToLower().Trim().Contains(appValue.ToLower().Trim()))
                {
                    return functionStatus;

                }
                else
                {
                    functionStatus["SelError"] = "Application URL <b>" + brwUrl + "</b> is not matched with given Text value <b>" + appValue + "</b>.";
                    functionStatus["status"] = "Fail";

                }

            }
            catch (Exception ex)
            {

                functionStatus["SelError"] = "Unable to perform <b>MatchURLText</b> action because of " + ex.Message;
                functionStatus["status"] = "Fail";
            }
            return functionStatus;

        }//end of function

        /// <summary>
        /// Matches the title text.
        /// </summary>
        /// <param name="driver">The driver.</param>
        /// <param name="element">The element.</param>
        /// <param name="Locator">The locator.</param>
        /// <param name="appValue"></param>
        /// <returns></returns>
        public JObject MatchTitleText(IWebDriver driver, IWebElement element, By Locator, string appValue)
        {
            JObject functionStatus = new JObject();
            functionStatus["SelError"] = "";
            functionStatus["status"] = "Pass";


            //declare dictionary object to set variable which we will save in reporting
            JObject dictTestParameters = new JObject();

            functionStatus["dictTestParameters"] = dictTestParameters;

            try
            {
                string brwTitle = driver.Title;
                // Same containment rule as the URL check; report parameters are filled only on a
                // match.
                if (brwTitle.ToLower().Trim().Contains(appValue.ToLower().Trim()))
                {
                    dictTestParameters["Run-Time-browser-Title"] = brwTitle;
                    dictTestParameters["User-Test-Data"] = appValue;
                    functionStatus["dictTestParameters"] = dictTestParameters;
                    functionStatus["message"] = appValue;

                    return functionStatus;
                }
                else
                {

                    functionStatus["SelError"] = "Application Title <b>" + brwTitle + "</b> is not matched with given Text value <b>" + appValue + "</b>.";
                    functionStatus["status"] = "Fail";
                }

            }
            catch (Exception ex)
            {
                functionStatus["SelError"] = "Unable to perform <b>MatchTitleText</b> action because of " + ex.Message;
                functionStatus["status"] = "Fail";
            }
            return functionStatus;

        }//end of function

        /// <summary>
        /// Clicks the on dynamic object.
        /// </summary>
        /// <param name="driver">The driver.</param>
        /// <param name="element">The element.</param>
        /// <param name="Locator">The locator.</param>
        /// <param name="appValue"></param>
        /// <returns></returns>
        public JObject ClickOnDynamicObject(IWebDriver driver, IWebElement element, By Locator, string appValue)
        {
            JObject functionStatus = new JObject();
            functionStatus["SelError"] = "";
            functionStatus["status"] = "Pass";


            //declare dictionary object to set variable which we will save in reporting
            JObject dictTestParameters = new JObject();

            functionStatus["dictTestParameters"] = dictTestParameters;

            try
            {
                functionStatus["message"] = appValue;
                IList<IWebElement> allelementWE = driver.FindElements(Locator);
                int m = allelementWE.Count;
                for (int i = 0; i < m; i++)
                {
                    string wETxt = allelementWE[i].Text;
                    if (wETxt.ToLower().Trim().Contains(appValue.ToLower().Trim()))
                    {
                        // Only the first match is clicked; later elements with matching text are
                        // ignored.
                        allelementWE[i].Click();
                        return functionStatus;
                    }

                }
                // Reached only when no element matched, including when the locator finds zero
                // elements; an empty appValue matches the first element, since every string
                // contains "".
                functionStatus["SelError"] = "Text Value </b>" + appValue + "</b> is not present on all lcotaors.";
                functionStatus["status"] = "Fail";

            }
            catch (Exception ex)
            {
                functionStatus["SelError"] = "Unable to perform <b>ClickOnDynamicObject</b> action because of " + ex.Message;
                functionStatus["status"] = "Fail";

            }
            return functionStatus;

        }//end of function

        /// <summary>
        /// Records the 1-based index of the first located element whose text contains appValue
        /// (case-insensitive, trimmed); its error text reuses the ClickOnDynamicObject label.
        /// </summary>
        public JObject GetElementIndex(IWebDriver driver, IWebElement element, By Locator, string appValue)
        {
            JObject functionStatus = new JObject();
            functionStatus["SelError"] = "";
            functionStatus["status"] = "Pass";


            //declare dictionary object to set variable which we will save in reporting
            JObject dictTestParameters = new JObject();

            functionStatus["dictTestParameters"] = dictTestParameters;

            try
            {
                functionStatus["message"] = appValue;
                IList<IWebElement> allelementWE = driver.FindElements(Locator);
                int m = allelementWE.Count;
                for (int i = 0; i < m; i++)
                {
                    string wETxt = allelementWE[i].Text;
                    if (wETxt.ToLower().Trim().Contains(appValue.ToLower().Trim()))
                    {
                        // Stored index is 1-based: the third match in FindElements order (i = 2)
                        // is reported as 3. Nothing is clicked here; only the position is
                        // recorded.
                        dictTestParameters["Element-Index"] = i + 1;
                        return functionStatus;
                    }

                }
                functionStatus["SelError"] = "Text Value </b>" + appValue + "</b> is not present on all lcotaors.";
                functionStatus["status"] = "Fail";

            }
            catch (Exception ex)
            {
                functionStatus["SelError"] = "Unable to perform <b>ClickOnDynamicObject</b> action because of " + ex.Message;
                functionStatus["status"] = "Fail";

            }
            return functionStatus;

        }//end of function

        /// <summary>
        /// Checks the specified driver.
        /// </summary>
        /// <param name="driver">The driver.</param>
        /// <param name="element">The element.</param>
        /// <param name="Locator">The locator.</param>
        /// <param name="appValue"></param>
        /// <returns></returns>
        public JObject Check(IWebDriver driver, IWebElement element, By Locator, string appValue)
        {
            JObject functionStatus = new JObject();
            functionStatus["SelError"] = "";
            functionStatus["status"] = "Pass";


            //declare dictionary object to set variable which we will save in reporting
            JObject dictTestParameters = new JObject();

            functionStatus["dictTestParameters"] = dictTestParameters;
            try
            {
                functionStatus["message"] = appValue;
                Actions singleclickAction = new Actions(driver);
                // Clicks only when not already selected, so repeating Check leaves a checked box
                // checked rather than toggling it.
                if (element.Selected == false)
                {
                    singleclickAction.Click(element).Build().Perform();

                }

            }
            catch (Exception ex)
            {

                functionStatus["SelError"] = "Unable to perform <b>Check</b> action because of " + ex.Message;
                functionStatus["status"] = "Fail";
            }


            return functionStatus;

        }//end of funtion

        /// <summary>
        /// Uns the check.
        /// </summary>
        /// <param name="driver">The driver.</param>
        /// <param name="element">The element.</param>
        /// <param name="Locator">The locator.</param>
        /// <param name="appValue"></param>
        /// <returns></returns>
        public JObject UnCheck(IWebDriver driver, IWebElement element, By Locator, string appValue)
        {
            JObject functionStatus = new JObject();
            functionStatus["SelError"] = "";
            functionStatus["status"] = "Pass";


            //declare dictionary object to set variable which we will save in reporting
            JObject dictTestParameters = new JObject();

            functionStatus["dictTestParameters"] = dictTestParameters;
            try
            {
                functionStatus["message"] = appValue;

                Actions singleclickAction = new Actions(driver);
                // Clicks only when currently selected, so UnCheck on an unchecked box does nothing
                // and still passes.
                if (element.Selected == true)
                {
                    singleclickAction.Click(element).Build().Perform();
                }

            }
            catch (Exception ex)
            {

                functionStatus["SelError"] = "Unable to perform <b>UnCheck</b> action because of " + ex.Message;
                functionStatus["status"] = "Fail";
            }


            return functionStatus;

        }//end of funtion

        /// <summary>
        /// Determines whether the specified driver is selected.
        /// </summary>
        /// <param name="driver">The driver.</param>
        /// <param name="element">The element.</param>
        /// <param name="Locator">The locator.</param>
        /// <param name="appValue"></param>
        /// <returns></returns>
        public JObject IsSelected(IWebDriver driver, IWebElement element, By Locator, string appValue)
        {
            JObject functionStatus = new JObject();
            functionStatus["SelError"] = "";
            functionStatus["status"] = "Pass";


            //declare dictionary object to set variable which we will save in reporting
            JObject dictTestParameters = new JObject();

            functionStatus["dictTestParameters"] = dictTestParameters;
            try
            {
                functionStatus["message"] = appValue;
                bool ifSelected = element.Selected;
                // A not-selected element is a Fail, not an exception.
                if (ifSelected)
                {

                    return functionStatus;
                }
                else
                {
                    functionStatus["SelError"] = "Given Locator is not selected.";
                    functionStatus["status"] = "Fail";
                }

            }
            catch (Exception ex)
            {

                functionStatus["SelError"] = "Unable to perform <b>IsSelected</b> action because of " + ex.Message;
                functionStatus["status"] = "Fail";
            }
            return functionStatus;

        }//end of function

        public JObject HighLight(IWebDriver driver, IWebElement element, By Locator, string appValue)
        {
            JObject functionStatus = new JObject();
            functionStatus["SelError"] = "";
            functionStatus["status"] = "Pass";


            //declare dictionary object to set variable which we will save in reporting
            JObject dictTestParameters = new JObject();

            functionStatus["dictTestParameters"] = dictTestParameters;
            try
            {
                functionStatus["message"] = appValue;


                // Five set and restore cycles with a short pause after each; the element's own
                // inline style is put back after each flash.
                string style = element.GetAttribute("style") ?? "";
                for (int i = 0; i < 5; i++)
                {
                    IJavaScriptExecutor js = (IJavaScriptExecutor)driver;
                    js.ExecuteScript("arguments[0].setAttribute('style', arguments[1]);", element, "color: yellow; border: 10px solid yellow;");
                    Thread.Sleep(100);
                    js.ExecuteScript("arguments[0].setAttribute('style', arguments[1]);", element, style);
                    Thread.Sleep(100);

                }

                // One more pause after the flashing.
                Thread.Sleep(1000);

            }
            catch (Exception ex)
            {
                functionStatus["SelError"] = "Unable to perform <b>HighLight</b> action because of " + ex.Message;
                functionStatus["status"] = "Fail";
            }

            return functionStatus;


        }

        /// <summary>
        /// Mousehovers the specified driver.
        /// </summary>
        /// <param name="driver">The driver.</param>
        /// <param name="element">The element.</param>
        /// <param name="Locator">The locator.</param>
        /// <param name="appValue"></param>
        /// <returns></returns>
        public JObject Mousehover(IWebDriver driver, IWebElement element, By Locator, string appValue)
        {
            JObject functionStatus = new JObject();
            functionStatus["SelError"] = "";
            functionStatus["status"] = "Pass";


            //declare dictionary object to set variable which we will save in reporting
            JObject dictTestParameters = new JObject();

            functionStatus["dictTestParameters"] = dictTestParameters;
            try
            {
                functionStatus["message"] = appValue;
                // Uses the older input-device interfaces; the driver must implement
                // IHasInputDevices and the element ILocatable, otherwise the casts throw and are
                // caught below.
                IMouse mouse = ((IHasInputDevices)driver).Mouse;
                ILocatable hoverItem = (ILocatable)element;
                mouse.MouseMove(hoverItem.Coordinates);

            }
            catch (Exception ex)
            {

                functionStatus["SelError"] = "Unable to perform <b>Mousehover</b> action because of " + ex.Message;
                functionStatus["status"] = "Fail";
            }



            return functionStatus;
        }
    }
}
