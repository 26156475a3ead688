/*
 * Takes a posted JSON test case, normalizes its text with the GenericClass helpers, reparses it,
 * and passes the first resulting object to AI_ConvertAISteps, returning that result, or a
 * servermessage on any exception, with status 200.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Web;
using System.Web.Configuration;
using System.Web.Http;

namespace AutomationStudioAPI.Controllers
{
    public class aiscriptController : ApiController
    {
        public static string dirpath = WebConfigurationManager.AppSettings["RectjsDir"] + "WEB\\";
        public HttpResponseMessage Post([FromBody] Newtonsoft.Json.Linq.JObject json)
        {
            Newtonsoft.Json.Linq.JObject responseJson = new Newtonsoft.Json.Linq.JObject();
            GenericClass common = new GenericClass();
            AI aimodule = new AI();
            try
            {
                string ocr_step = json.ToString();
                if (ocr_step.Contains("\\"))
                {
                    ocr_step = GenericClass.PostedText(ocr_step);
                }

                ocr_step = common.ConvertJsoninactualFormat(ocr_step);
                // Wrapping the text in brackets lets it parse as an array even when it holds
                // several comma-separated values; only array[0] is converted.
                ocr_step = "[" + ocr_step + "]";

                Newtonsoft.Json.Linq.JArray array = Newtonsoft.Json.Linq.JArray.Parse(ocr_step);
                Newtonsoft.Json.Linq.JObject test_case = Newtonsoft.Json.Linq.JObject.Parse(array[0].ToString());
                responseJson = aimodule.AI_ConvertAISteps(test_case);

            }
            catch (Exception ex)
            {
                responseJson["servermessage"] = "Unable to convert the steps: " + ex.Message;
            }
            return Request.CreateResponse(HttpStatusCode.OK, responseJson, "application/json");
        }
    }
}
