/*
 * Returns the string GenericClass.GetLatestFilefromFolder gives for the
 * Reports\TestSuiteSummaryfile folder under WEB, and does so for id 0 only. A non-blank result
 * comes back with success "True" and the string as servermessage. A blank or whitespace-only
 * result, and every other id, give success "False" with an empty message, always with HTTP 200.
 */
using AutomationStudioAPI.Models;
using HtmlAgilityPack;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Web;
using System.Web.Http;
using System.Web.Configuration;

namespace AutomationStudioAPI.Controllers
{
    public class reportController : ApiController
    {
        public static string dirpath = WebConfigurationManager.AppSettings["RectjsDir"] + "WEB\\";

        public HttpResponseMessage Get(int id)
        {
            string result = "";
            GenericClass genericclasobj = new GenericClass();
            Dictionary<string, string> data = new Dictionary<string, string>();
            string directorypath = dirpath + @"Reports\TestSuiteSummaryfile\";
            if (id == 0)
            {
                result = genericclasobj.GetLatestFilefromFolder(directorypath);

                if (result.Trim() != "")
                {
                    data.Add("success", true.ToString());
                    data.Add("servermessage", result);
                    return Request.CreateResponse(HttpStatusCode.OK, data, JsonMediaTypeFormatter.DefaultMediaType);
                }
            }
            data.Add("success", false.ToString());
            data.Add("servermessage", "");
            return Request.CreateResponse(HttpStatusCode.OK, data, JsonMediaTypeFormatter.DefaultMediaType);
        }
    }
}
