/*
 * Serves the help page from Web API's ApiExplorer. Index lists every described action; Api finds
 * one action by its friendly id and passes it to the view, along with the media-type samples
 * stored by SetSampleForMediaType.
 */
using System.Linq;
using System.Web.Http;
using System.Web.Http.Description;
using System.Web.Mvc;

namespace ReqRespTagDetails.Areas.HelpPage.Controllers
{
    /// <summary>
    /// The help page: the API's actions from Web API's ApiExplorer, and one action with its samples.
    /// </summary>
    public class HelpController : Controller
    {
        readonly HttpConfiguration Configuration = GlobalConfiguration.Configuration;

        public ActionResult Index()
        {
            return View(Configuration.Services.GetApiExplorer().ApiDescriptions);
        }

        public ActionResult Api(string apiId)
        {
            // FirstOrDefault takes the first match, so only the first of any actions sharing a
            // friendly id is reachable.
            ApiDescription description = Configuration.Services.GetApiExplorer().ApiDescriptions.FirstOrDefault(api => api.GetFriendlyId() == apiId);
            if (description == null)
            {
                return HttpNotFound();
            }
            // GetSamplesForMediaType adds an empty dictionary on first read, so the view gets an
            // empty set rather than null.
            ViewBag.Samples = Configuration.GetSamplesForMediaType();
            return View(description);
        }
    }
}
