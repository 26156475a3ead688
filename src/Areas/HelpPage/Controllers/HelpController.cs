/*
 * Serves the help pages from whatever the configured API explorer reports. Index lists every API
 * description. Api finds one description by its friendly id, ignoring case, titles the page with
 * its method and path, and adds the samples kept for its media types.
 */
using System;
using System.Linq;
using System.Web.Http;
using System.Web.Http.Description;
using System.Web.Mvc;

namespace AutomationStudioAPI.Areas.HelpPage.Controllers
{
    /// <summary>
    /// The controller that will handle requests for the help page.
    /// </summary>
    public class HelpController : Controller
    {
        /// <summary>
        /// MVC's default controller creation uses this parameterless constructor, which takes the
        /// global Web API configuration; the other constructor accepts any configuration.
        /// </summary>
        public HelpController()
            : this(GlobalConfiguration.Configuration)
        {
        }

        public HelpController(HttpConfiguration config)
        {
            Configuration = config;
        }

        public HttpConfiguration Configuration { get; private set; }

        public ActionResult Index()
        {
            ViewBag.Title = "API Help";
            return View(Configuration.Services.GetApiExplorer().ApiDescriptions);
        }

        public ActionResult Api(string apiId)
        {
            ApiDescription api = Configuration.Services.GetApiExplorer().ApiDescriptions
                .FirstOrDefault(d => String.Equals(d.GetFriendlyId(), apiId, StringComparison.OrdinalIgnoreCase));
            // An unknown or null apiId matches no description and answers 404.
            if (api == null)
            {
                return HttpNotFound();
            }
            ViewBag.Title = api.HttpMethod.Method + " " + api.RelativePath;
            ViewBag.Samples = Configuration.GetSamples(api);
            return View(api);
        }
    }
}
