/*
 * Registers a fixed text sample that the help page shows for the application/bson media type on
 * the given Web API configuration.
 */
using System.Net.Http.Headers;
using System.Web;
using System.Web.Http;

namespace ReqRespTagDetails.Areas.HelpPage
{
    public static class HelpPageConfig
    {
        public static void Register(HttpConfiguration config)
        {
            config.SetSampleForMediaType(
                new TextSample("Binary JSON content. See http://bsonspec.org for details."),
                new MediaTypeHeaderValue("application/bson"));
        }
    }
}
