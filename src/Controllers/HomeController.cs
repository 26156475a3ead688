/*
 * Renders the MVC home page view, passing it a title through ViewBag.
 */
using System.Web.Mvc;

namespace AutomationStudioAPI.Controllers
{
    public class HomeController : Controller
    {
        public ActionResult Index()
        {
            ViewBag.Title = "Home Page";

            return View();
        }
    }
}
