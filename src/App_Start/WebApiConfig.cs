/*
 * Maps attribute routes first, then the conventional route api/{controller}/{action}/{id} with an
 * optional id, and registers two filters that apply to every Web API request.
 */
using System.Web.Http;
using pelnoLio.Attribute;

namespace pelnoLio
{
    public static class WebApiConfig
    {
        public static void Register(HttpConfiguration config)
        {
            config.MapHttpAttributeRoutes();

            config.Routes.MapHttpRoute(
                name: "DefaultApi",
                routeTemplate: "api/{controller}/{action}/{id}",
                defaults: new { id = RouteParameter.Optional }
            );

            config.Filters.Add(new WebApiAttribute());
            config.Filters.Add(new GlobalExceptionFilter());
        }
    }
}
