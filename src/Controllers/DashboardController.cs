/*
 * Shows the main dashboard and sends the user into a chosen module, recording the choice in the
 * CurrentModule session value.
 */
using Microsoft.AspNetCore.Mvc;

namespace zaldeTia.Controllers;

public class DashboardController : SecureController
{
  public IActionResult Index()
  {
    if (HttpContext.Session.GetString("UserId") == null)
      return RedirectToAction("Login", "Auth");
    ViewData["PageTitle"] = "Dashboard";
    return View();

  }

  [HttpGet]
  public IActionResult Select(string module)
  {
    if (HttpContext.Session.GetString("UserId") == null)
      return RedirectToAction("Login", "Auth");

    // Input is trimmed and upper-cased, so " school " becomes SCHOOL; null or any unknown value
    // clears CurrentModule and returns to the dashboard.
    switch ((module ?? string.Empty).Trim().ToUpperInvariant())
    {
      case "SCHOOL":
        HttpContext.Session.SetString("CurrentModule", "SCHOOL");
        return RedirectToAction("Index", "SchoolHome");   // School dashboard

      case "LIBRARY":
        HttpContext.Session.SetString("CurrentModule", "LIBRARY");
        return RedirectToAction("Index", "LibraryHome");

      default:
        HttpContext.Session.Remove("CurrentModule");
        return RedirectToAction("Index");
    }
  }
}
