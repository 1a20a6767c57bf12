using System;
using System.Net.Http;
using Xunit;

namespace ReqRespTagDetails.Tests
{
    /// <summary>
    /// The pages and template actions of the site that run.sh started, over HTTP.
    /// </summary>
    public class SiteTests
    {
        /// <summary>
        /// One static client serves every test. Relative paths resolve against BaseAddress, whose
        /// trailing slash makes "api/values" add to the path instead of replacing its last segment.
        /// </summary>
        internal static readonly HttpClient Site = new HttpClient
        {
            BaseAddress = new Uri(Environment.GetEnvironmentVariable("SITE_URL") ?? "http://127.0.0.1:8080/"),
            Timeout = TimeSpan.FromMinutes(2)
        };

        [Fact]
        public void HomePageShowsItsTitle()
        {
            Assert.Contains("<title>Home Page</title>", Site.GetStringAsync("").Result);
        }

        [Fact]
        public void TemplateActionsAnswerTheirFixedValues()
        {
            Assert.Equal("[\"value1\",\"value2\"]", Site.GetStringAsync("api/values").Result);
            Assert.Equal("\"value\"", Site.GetStringAsync("api/ReqRespTagDetails/5").Result);
            // A 204 No Content answer means the action sent no body.
            Assert.Equal(204, (int)Site.DeleteAsync("api/ReqRespTagDetails/5").Result.StatusCode);
        }

        [Fact]
        public void HelpPageListsTheActionsAndShowsOneWithItsSample()
        {
            string index = Site.GetStringAsync("Help").Result;
            // The help page id joins method and path with hyphens, so POST api/ReqRespTagDetails
            // becomes POST-api-ReqRespTagDetails.
            Assert.Contains("<a href=\"/Help/Api/POST-api-ReqRespTagDetails\">POST api/ReqRespTagDetails</a>", index);
            Assert.Contains("GET api/Values/{id}", index);

            string api = Site.GetStringAsync("Help/Api/POST-api-ReqRespTagDetails").Result;
            // The BSON section shows fixed text rather than a serialized sample body.
            Assert.Contains("<h3>application/bson</h3>", api);
            Assert.Contains("Binary JSON content. See http://bsonspec.org for details.", api);
            // An api id with no matching action gives 404, not an empty page.
            Assert.Equal(404, (int)Site.GetAsync("Help/Api/UNKNOWN").Result.StatusCode);
        }
    }
}
