/*
 * Builds an identifier that can be used in a URI from an API description's HTTP method and
 * relative route. The path is split at '?'. In the part before it, slashes become hyphens and
 * braces are dropped. The query's parameter names are joined with underscores and appended after
 * one more underscore, with any dots turned into hyphens.
 */
using System;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.Http;
using System.Web.Http.Description;
using System.Web.Management;

namespace ReqRespTagDetails.Areas.HelpPage
{
    public static class ApiDescriptionExtensions
    {
        /// <summary>
        /// Generates an URI-friendly ID for the <see cref="ApiDescription"/>. E.g. "Get-Values-Id_Name" instead of "GetValues/{id}?name={name}"
        /// </summary>
        /// <param name="description">The <see cref="ApiDescription"/>.</param>
        /// <returns>The ID as a string.</returns>
        public static string GetFriendlyId(this ApiDescription description)
        {
            string path = description.RelativePath;
            string[] urlPaths = path.Split('?');
            string localPath = urlPaths[0];
            string queryKeyString = null;
            if (urlPaths.Length > 1)
            {
                string query = urlPaths[1];
                string[] queryKeys = HttpUtility.ParseQueryString(query).AllKeys;
                // Example: GET with "api/Values/{id}?name={name}" gives local path "api-Values-id"
                // and query key "name", so the result is "GET-api-Values-id_name".
                queryKeyString = String.Join("_", queryKeys);
            }

            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("{0}-{1}", description.HttpMethod.Method, localPath.Replace("/", "-").Replace("{", String.Empty).Replace("}", String.Empty));
            if (queryKeyString != null)
            {
                sb.AppendFormat("_{0}", queryKeyString.Replace('.', '-'));
            }

            return sb.ToString();
        }
    }
}
