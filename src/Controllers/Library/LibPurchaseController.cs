/*
 * Serves the purchase page without touching data. It sets the page title and a status message,
 * then renders the shared LibraryPending view by its full path.
 */
using Microsoft.AspNetCore.Mvc;

namespace zaldeTia.Controllers.Library
{
    public class LibPurchaseController : LibraryBaseController
    {
        public IActionResult Index()
        {
            ViewData["PageTitle"] = "Purchase";
            ViewBag.Message = "Purchase master/workflow is pending (requires LibPurchase/LibPurchaseItem entities and migration). Accession creation is available via Book Accession for demo.";
            return View("~/Views/Shared/LibraryPending.cshtml");
        }
    }
}
