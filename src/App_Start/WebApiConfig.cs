/*
 * Configures Web API when GlobalConfiguration.Configure runs it. The /Token route is added first,
 * then attribute routes, then the conventional api/{controller}/{id} route, where id may be left
 * out.
 */
using System.Web.Http;
using Owin;

namespace AutomationStudioAPI
{
    public static class WebApiConfig
    {
        public static void Register(HttpConfiguration config)
        {
            // Sign-in: the token endpoint at /Token.
            new Startup().ConfigureAuth(new AppBuilder(config));

            config.MapHttpAttributeRoutes();

            config.Routes.MapHttpRoute(
                name: "DefaultApi",
                routeTemplate: "api/{controller}/{id}",
                defaults: new { id = RouteParameter.Optional }
            );
        }
    }
}
