/*
 * Serves the site's home page by setting its title and rendering the default Index view.
 */
using System;
using System.Web;
using System.Web.Mvc;

namespace ReqRespTagDetails.Controllers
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
