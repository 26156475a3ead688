/*
 * Evaluates one utility call given as text. GenericClass splits funcname into a function name and
 * an argument list, and CallingUtility runs it and returns a JObject that is sent back as is. Any
 * exception, including a null funcname, produces status Fail with a fixed hint instead of the
 * exception's own message.
 */
using AutomationStudioAPI.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Collections.Generic;
using System.Web;
using System.Web.Http;
using System.Web.Configuration;

namespace AutomationStudioAPI.Controllers
{
    public class evaluatorController : ApiController
    {
        public HttpResponseMessage Get(string funcname)
        {
            JObject jsonResult = new JObject();
            try
            {
                GenericClass genericclasobj = new GenericClass();
                string utilityfunctionname = genericclasobj.fnGet_UtilityFunctionName(funcname.Trim());
                List<string> utilityfunctionarguments = genericclasobj.fnGet_UtilityFunctionArguments(funcname.Trim());

                jsonResult = genericclasobj.CallingUtility(utilityfunctionname, utilityfunctionarguments.ToArray());
            }
            catch (Exception)
            {
                jsonResult["status"] = "Fail";
                jsonResult["message"] = "Please select correct Utility function with correct argument.";

            }
            return Request.CreateResponse(HttpStatusCode.OK, jsonResult, JsonMediaTypeFormatter.DefaultMediaType);
        }
    }
}
