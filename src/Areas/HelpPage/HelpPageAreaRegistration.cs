/*
 * Registers the HelpPage MVC area. Its route maps Help/{action}/{apiId} to the Help controller,
 * defaulting to Index with an optional apiId, and then applies HelpPageConfig.Register to the
 * global Web API configuration.
 */
using System.Web.Http;
using System.Web.Mvc;

namespace AutomationStudioAPI.Areas.HelpPage
{
    public class HelpPageAreaRegistration : AreaRegistration
    {
        public override string AreaName
        {
            get
            {
                return "HelpPage";
            }
        }

        public override void RegisterArea(AreaRegistrationContext context)
        {
            context.MapRoute(
                "HelpPage_Default",
                "Help/{action}/{apiId}",
                new { controller = "Help", action = "Index", apiId = UrlParameter.Optional });

            HelpPageConfig.Register(GlobalConfiguration.Configuration);
        }
    }
}
