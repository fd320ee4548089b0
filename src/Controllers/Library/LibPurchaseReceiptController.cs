/*
 * Serves the purchase receipt page without touching data. It sets its title and a status message
 * and renders the shared LibraryPending view by its full path.
 */
using Microsoft.AspNetCore.Mvc;

namespace zaldeTia.Controllers.Library
{
    public class LibPurchaseReceiptController : LibraryBaseController
    {
        public IActionResult Index()
        {
            ViewData["PageTitle"] = "Purchase Receipt";
            ViewBag.Message = "Purchase receipt with configurable GST and accession generation from receipts is pending (requires LibPurchaseReceipt/Item entities and migration).";
            return View("~/Views/Shared/LibraryPending.cshtml");
        }
    }
}
