/*
 * Checks and starts Selenium Grid hub and node processes. Status checks call
 * GenericClass.fnGetResponceFromServer with a host and port, and treat any non-blank reply text as
 * the hub being up. Node and browser checks then count occurrences of "name:port" or
 * "<browser>.png" in that text through fnGetSubstringCount. The two POST actions update
 * HubConfig.json or NodeConfig.json under Selenium_Grid_Configuration, run the matching .bat
 * through ExecuteanyFile, wait ten seconds and query the hub again to confirm. Results return as
 * success/servermessage pairs with HTTP 200 in every case.
 */
using AutomationStudioAPI.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Web;
using System.Web.Http;
using System.Web.Configuration;
using System.Threading;
namespace AutomationStudioAPI.Controllers
{
    public class segridController : ApiController
    {

       /// <summary>
       /// Same base folder as the other controllers: the RectjsDir setting with WEB\ appended, read
       /// once.
       /// </summary>
       public static string dirpath = WebConfigurationManager.AppSettings["RectjsDir"]+@"WEB\";
        /// <summary>
        /// Reports the hub as up only when its reply text is non-blank after trimming.
        /// </summary>
        public HttpResponseMessage Get(string hubname, string portnumber)
        {
            Dictionary<string, string> keyValuePairs = new Dictionary<string, string>();
            try
            {
                GenericClass GC = new GenericClass();
                string value = GC.fnGetResponceFromServer(hubname, portnumber);
                // If the server call returns null, Trim throws; the empty catch then leads to the
                // same "not UP" reply as a blank response.
                if (value.Trim() != "")
                {
                    keyValuePairs.Add("success", true.ToString());
                    keyValuePairs.Add("servermessage", "Hub Machine '" + hubname + "' is UP and running on Port Number " + portnumber);
                    return Request.CreateResponse(HttpStatusCode.OK, keyValuePairs, "application/json");
                }
                keyValuePairs.Add("success", false.ToString());
                keyValuePairs.Add("servermessage", "Hub Machine '" + hubname + "' is not UP on Port Number " + portnumber);
                return Request.CreateResponse(HttpStatusCode.OK, keyValuePairs, "application/json");

            }
            catch (Exception)
            {


            }
            keyValuePairs.Add("success", false.ToString());
            keyValuePairs.Add("servermessage", "Hub Machine '" + hubname + "' is not UP on Port Number " + portnumber);
            return Request.CreateResponse(HttpStatusCode.OK, keyValuePairs, "application/json");

        }
        /// <summary>
        /// The hub must answer first. The node then counts as registered when the hub's reply
        /// contains "nodename:nodeport" at least once; for example, nodename "node1" and nodeport
        /// "5555" search for "node1:5555".
        /// </summary>
        public HttpResponseMessage Get(string hubname,string hubport, string nodename, string nodeport)
        {
            Dictionary<string, string> keyValuePairs = new Dictionary<string, string>();
            try
            {
               GenericClass GC = new GenericClass();
                string value= GC.fnGetResponceFromServer(hubname, hubport);
                if (value.Trim() == "")
                {
                    keyValuePairs.Add("success", false.ToString());
                    keyValuePairs.Add("servermessage", "Hub Machine '" + hubname + "' is not UP on Port Number " + hubport);
                    return Request.CreateResponse(HttpStatusCode.OK, keyValuePairs, "application/json");
                }
                string nodeDetails = nodename + ":" + nodeport;
                int substringOccurrences = GC.fnGetSubstringCount(value, nodeDetails);
                if (substringOccurrences==0)
                {
                    keyValuePairs.Add("success", false.ToString());
                    keyValuePairs.Add("servermessage", "Node '" + nodename + "' is not Register on Hub Machine '" + hubname + "',Please Register Node.");
                    return Request.CreateResponse(HttpStatusCode.OK, keyValuePairs, "application/json");
                }
                keyValuePairs.Add("success", true.ToString());
                keyValuePairs.Add("servermessage", "Both Hub and Node is UP and Running.");
                return Request.CreateResponse(HttpStatusCode.OK, keyValuePairs, "application/json");

            }
            catch (Exception) {

            }
            keyValuePairs.Add("success", false.ToString());
            keyValuePairs.Add("servermessage",   "Unable to check Node Status.");
            return Request.CreateResponse(HttpStatusCode.OK, keyValuePairs, "application/json");

        }
       
        /// <summary>
        /// Starts a hub from body values HubName and HubPort. If the hub already answers, it
        /// returns success without touching any file. Otherwise it updates the port in
        /// HubConfig.json when needed, runs jsonHubRegister.bat and rechecks. A missing body key
        /// makes ToString throw, and the catch replies "Unable to register Hub."
        /// </summary>
        public HttpResponseMessage Post([FromBody]JObject hubcontent)
        {
            Dictionary<string, string> keyValuePairs = new Dictionary<string, string>();
            try
            {
                string path = dirpath+@"Selenium_Grid_Configuration\HubConfig.json";
                string jsoncontent = hubcontent.ToString();
                if (jsoncontent.Contains("\\"))
                {
                    jsoncontent = GenericClass.PostedText(jsoncontent);
                }
                GenericClass GC = new GenericClass();
               

                JObject jsonObjectRecievedData = JObject.Parse(jsoncontent);
                // The hub name and port read here are the ones used for the status checks before
                // and after the batch file runs.
                string hubname = jsonObjectRecievedData["HubName"].ToString();
                string hubport = jsonObjectRecievedData["HubPort"].ToString();
                string value = GC.fnGetResponceFromServer(hubname, hubport);
                if (value.Trim() != "")
                {
                    keyValuePairs.Add("success", true.ToString());
                    keyValuePairs.Add("servermessage", "Hub Machine '" + hubname + "' is already UP and running on Port Number " + hubport);
                    return Request.CreateResponse(HttpStatusCode.OK, keyValuePairs, "application/json");

                }
                string json = System.IO.File.ReadAllText(path);
                JObject jsonObject = JObject.Parse(json);
                // The existing port is compared as text after trimming the posted value; a numeric
                // 4444 in the file equals a posted "4444 ". When they differ, the port is written
                // back as a JSON string, not a number.
                if (!jsonObject["port"].ToString().Equals(hubport.Trim()))
                {
                    jsonObject["port"] = hubport.Trim();
                    string output = JsonConvert.SerializeObject(jsonObject, Newtonsoft.Json.Formatting.Indented);
                    System.IO.File.WriteAllText(path, output);
                }
                string batfilepath = dirpath+ @"Selenium_Grid_Configuration\jsonHubRegister.bat";
                
                // A false result from ExecuteanyFile skips the recheck and gives "Unable to
                // register Hub."
                bool Execution = GC.ExecuteanyFile(batfilepath);
                if (Execution)
                {
                    // A fixed ten-second pause blocks this request before the hub is queried
                    // again; a hub that is slower to start is reported as not registered.
                    Thread.Sleep(10000);
                    value = GC.fnGetResponceFromServer(hubname, hubport);
                    if (value.Trim() != "")
                    {
                        keyValuePairs.Add("success", true.ToString());
                        keyValuePairs.Add("servermessage", "Hub Machine '" + hubname + "' is successfully registered on Port Number " + hubport);
                        return Request.CreateResponse(HttpStatusCode.OK, keyValuePairs, "application/json");
                    }
                    keyValuePairs.Add("success", false.ToString());
                    keyValuePairs.Add("servermessage", "Unable to register Hub '" + hubname + "'on Port Number " + hubport);
                    return Request.CreateResponse(HttpStatusCode.OK, keyValuePairs, "application/json");

                }
                keyValuePairs.Add("success", false.ToString());
                keyValuePairs.Add("servermessage", "Unable to register Hub.");
                return Request.CreateResponse(HttpStatusCode.OK, keyValuePairs, "application/json");

            }
            catch (Exception)
            {

            }
            keyValuePairs.Add("success", false.ToString());
            keyValuePairs.Add("servermessage", "Unable to register Hub.");
            return Request.CreateResponse(HttpStatusCode.OK, keyValuePairs, "application/json");

        }

        /// <summary>
        /// The query string supplies the hub and node used to confirm registration. The body
        /// supplies maxSession, port, hub, chromemaxInstances and firefoxmaxInstances, which are
        /// written into NodeConfig.json. Confirmation searches for the query's nodename:nodeport,
        /// not the body's port, so the two must match for success.
        /// </summary>
        public HttpResponseMessage Post(string hubname, string hubport,string nodename,string nodeport,[FromBody]JObject hubcontent)
        {
            Dictionary<string, string> keyValuePairs = new Dictionary<string, string>();
            try
            {
                string path = dirpath+@"Selenium_Grid_Configuration\NodeConfig.json";
                string jsoncontent = hubcontent.ToString();
                if (jsoncontent.Contains("\\"))
                {
                    jsoncontent = GenericClass.PostedText(jsoncontent);
                }
                GenericClass GC = new GenericClass();
               
                JObject jsonObjectRecievedData = JObject.Parse(jsoncontent);
                // Each of the five body keys must be present; a missing one makes ToString throw,
                // and the catch returns its message.
                string nodeSession = jsonObjectRecievedData["maxSession"].ToString();
                string nodePort = jsonObjectRecievedData["port"].ToString(); 
                string hubaddress = jsonObjectRecievedData["hub"].ToString();
                string chromemaxInstances= jsonObjectRecievedData["chromemaxInstances"].ToString();
                string firefoxmaxInstances = jsonObjectRecievedData["firefoxmaxInstances"].ToString();
                string json = System.IO.File.ReadAllText(path);
                JObject jsonObject = JObject.Parse(json);
                // Each setting is replaced only when its text differs from the trimmed posted
                // value. A replaced value becomes a JSON string.
                if (!jsonObject["port"].ToString().Equals(nodePort.Trim()))
                {
                    jsonObject["port"] = nodePort.Trim();
                  
                }
                if (!jsonObject["maxSession"].ToString().Equals(nodeSession.Trim()))
                {
                    jsonObject["maxSession"] = nodeSession.Trim();
                  
                }
                if (!jsonObject["hub"].ToString().Equals(hubaddress.Trim()))
                {
                    jsonObject["hub"] = hubaddress.Trim();
                    
                }
                // Capability 0 takes the Chrome instance count and capability 1 the Firefox count.
                // NodeConfig.json must list at least two capabilities in that order, or the index
                // access throws into the catch.
                if (!jsonObject["capabilities"][0]["maxInstances"].ToString().Equals(chromemaxInstances.Trim()))
                {
                    jsonObject["capabilities"][0]["maxInstances"] = chromemaxInstances.Trim();

                }
                if (!jsonObject["capabilities"][1]["maxInstances"].ToString().Equals(firefoxmaxInstances.Trim()))
                {
                    jsonObject["capabilities"][1]["maxInstances"] = firefoxmaxInstances.Trim();

                }

                string output = JsonConvert.SerializeObject(jsonObject, Newtonsoft.Json.Formatting.Indented);
                // Unlike the hub action, the node config is rewritten every time, even when
                // nothing changed.
                System.IO.File.WriteAllText(path, output);

                string batfilepath = dirpath+@"Selenium_Grid_Configuration\jsonNodeRegister.bat";
             
                bool Execution = GC.ExecuteanyFile(batfilepath);
                if (Execution)
                {
                    // As with the hub, a fixed ten-second wait comes before the hub is queried for
                    // the node entry.
                    Thread.Sleep(10000);
                    string value = GC.fnGetResponceFromServer(hubname, hubport);
                    if (value.Trim() != "")
                    {
                       
                        string stringToCheck = nodename + ":" + nodeport;
                        int substringOccurrences = GC.fnGetSubstringCount(value, stringToCheck);
                        if (substringOccurrences == 0)
                        {
                            keyValuePairs.Add("success", false.ToString());
                            keyValuePairs.Add("servermessage", "Node '" + nodename + "' is not Register on Hub Machine '" + hubname + "',Please Register Node.");
                            return Request.CreateResponse(HttpStatusCode.OK, keyValuePairs, "application/json");
                        }
                        keyValuePairs.Add("success", true.ToString());
                        keyValuePairs.Add("servermessage", "Node '" + nodename + "' is successfully registered on Port Number " + nodeport);
                        return Request.CreateResponse(HttpStatusCode.OK, keyValuePairs, "application/json");

                    }
                    // The batch file ran, but the hub gave a blank reply after the wait.
                    keyValuePairs.Add("success", false.ToString());
                    keyValuePairs.Add("servermessage", "Unable to register Node '" + nodename + "'on Port Number " + nodeport);
                    return Request.CreateResponse(HttpStatusCode.OK, keyValuePairs, "application/json");

                }
                keyValuePairs.Add("success", false.ToString());
                keyValuePairs.Add("servermessage", "Unable to register Node '" + nodename + "'on Port Number " + nodeport);
                return Request.CreateResponse(HttpStatusCode.OK, keyValuePairs, "application/json");

            }
            catch (Exception ex)
            {
                // This catch keeps the exception text in the reply, unlike the other actions,
                // which use fixed messages.
                keyValuePairs.Add("success", false.ToString());
                keyValuePairs.Add("servermessage", "Unable to register Node because of " + ex.Message);
            }
            return Request.CreateResponse(HttpStatusCode.OK, keyValuePairs, "application/json");

        }

        /// <summary>
        /// Checks that the hub answers and that its reply mentions the browser. The browser name is
        /// lower-cased and ".png" appended, so "Chrome" searches for "chrome.png". Success is a
        /// JSON boolean on these paths.
        /// </summary>
        public HttpResponseMessage Get(string hubname, string portnumber,string browser)
        {
            JObject keyValuePairs = new JObject();
            try
            {
                GenericClass GC = new GenericClass();
                string value = GC.fnGetResponceFromServer(hubname, portnumber);
                if (value.Trim() != "")
                {
                    // A null browser throws at ToLower and ends at the fallback below.
                    int substringOccurrences = GC.fnGetSubstringCount(value, browser.ToLower()+".png");
                    if (substringOccurrences > 0)
                    {
                        keyValuePairs["success"] = true;
                        keyValuePairs["servermessage"] = "Browser '"+browser+"' is register on Hub "+ hubname;
                        return Request.CreateResponse(HttpStatusCode.OK, keyValuePairs, "application/json");
                    }
                    keyValuePairs["success"] = false;
                    keyValuePairs["servermessage"] = "Browser '" + browser + "' is not register on Hub " + hubname;
                    return Request.CreateResponse(HttpStatusCode.OK, keyValuePairs, "application/json");
                    

                }
                keyValuePairs["success"] = false;
                keyValuePairs["servermessage"] = "Hub Machine '" + hubname + "' is not UP on Port Number " + portnumber;
                return Request.CreateResponse(HttpStatusCode.OK, keyValuePairs, "application/json");
            }
            catch (Exception)
            {


            }
            // In this fallback, success is added as the text "False", not a JSON boolean.
            keyValuePairs.Add("success",false.ToString());
            keyValuePairs.Add("servermessage","Hub Machine '" + hubname + "' is not UP on Port Number " + portnumber);
            return Request.CreateResponse(HttpStatusCode.OK, keyValuePairs, "application/json");
        }
    }
}
