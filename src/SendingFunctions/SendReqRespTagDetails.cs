using System;
using System.Net;
using System.Text;

namespace ReqRespTagDetails.SendingFunctions
{
    public class SendReqRespTagDetails
    {
        readonly string SwitchUrl = Convert.ToString(System.Configuration.ConfigurationManager.AppSettings["SwitchUrl"]);

        /// <summary>
        /// Posts the request XML to the switch and returns the body of its reply.
        /// </summary>
        public string SendRequest(string xml)
        {
            using (WebClient client = new WebClient())
            {
                client.Encoding = Encoding.UTF8;
                client.Headers[HttpRequestHeader.ContentType] = "application/xml";
                return client.UploadString(SwitchUrl, xml);
            }
        }
    }
}
