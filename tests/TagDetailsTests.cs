/*
 * Sends JSON bodies to the tag-details endpoint through the shared SiteTests.Site client and
 * checks the Table1 and Table2 parts of the JSON it returns. The success case also queries the
 * database for the newest saved row of that tag and reads the request and response files it points
 * to under the site root. A separate test gets the controller's private timer by reflection to
 * check that Dispose stops it.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Text;
using Newtonsoft.Json.Linq;
using ReqRespTagDetails.Controllers;
using Xunit;

namespace ReqRespTagDetails.Tests
{
    /// <summary>
    /// POST api/ReqRespTagDetails on the started site, with the switch stand-in and the database.
    /// </summary>
    public class TagDetailsTests
    {
        /// <summary>
        /// Every outcome, errors included, is expected to come back as HTTP 200, so failures can
        /// only be told apart by the Table1 codes.
        /// </summary>
        static JObject Post(string body)
        {
            HttpResponseMessage response = SiteTests.Site.PostAsync("api/ReqRespTagDetails", new StringContent(body, Encoding.UTF8, "application/json")).Result;
            Assert.Equal(200, (int)response.StatusCode);
            return JObject.Parse(response.Content.ReadAsStringAsync().Result);
        }

        [Fact]
        public void SeededTagAnswersTheSwitchsDetailsAndIsSavedWithItsFiles()
        {
            JObject answer = Post("{\"TagId\":\"34161FA820328E400A1A7D21\",\"VehRegNo\":\"\",\"TID\":\"\"}");

            Assert.Equal("000", (string)answer["Table1"][0]["ResponseCode"]);
            Assert.Equal("SUCCESS", (string)answer["Table1"][0]["Result"]);
            Assert.Equal("MH12CD5678", (string)answer["Table2"][0]["Detail"][1]["Value"]);
            // Joining both paths with '|' lets one scalar query return them together, and ordering
            // by sl_no descending picks the newest row when repeated runs have saved the same tag
            // more than once.
            string[] paths = DatabaseTests.Scalar("SELECT req_xml_path || '|' || resp_xml_path FROM tag_details WHERE tag_id = '34161FA820328E400A1A7D21' ORDER BY sl_no DESC LIMIT 1").Split('|');
            foreach (string path in paths)
            {
                // The stored paths use backslashes, so they are converted to '/' before being
                // joined onto the site root.
                Assert.Contains("MH12CD5678", File.ReadAllText(Path.Combine(SignatureTests.SiteRoot, path.Replace('\\', '/'))));
            }
        }

        [Theory]
        [InlineData("{\"TagId\":\"34161FA820328E400A1A7D99\"}", "101", "FAILURE")]
        [InlineData("{\"TagId\":\"UNKNOWN\"}", "500", "Internal Server error")]
        [InlineData("", "400", "Request is empty")]
        [InlineData("{\"TagId\":\"34161FA820328E400A1A7D22\"}", "400", "special characters found in respose body.")]
        public void OtherOutcomesAnswerTable1Alone(string body, string responseCode, string result)
        {
            JObject answer = Post(body);

            Assert.Equal(responseCode, (string)answer["Table1"][0]["ResponseCode"]);
            Assert.Equal(result, (string)answer["Table1"][0]["Result"]);
            // Table2 must be left out entirely, because a JSON null would be a JValue rather than
            // C# null and would fail this check.
            Assert.Null(answer["Table2"]);
        }

        [Fact]
        public void DisposingTheControllerStopsItsTimer()
        {
            ReqRespTagDetailsController controller = new ReqRespTagDetailsController();
            // The timer is read before Dispose so the same instance can be checked afterwards, and
            // the lookup breaks if the field is renamed.
            System.Timers.Timer timer = (System.Timers.Timer)typeof(ReqRespTagDetailsController).GetField("tmrConnection", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(controller);

            controller.Dispose();

            Assert.False(timer.Enabled);
        }
    }
}
