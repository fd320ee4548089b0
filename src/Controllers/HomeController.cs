/*
 * Serves the default home view with no session check or model.
 */
using Microsoft.AspNetCore.Mvc;

namespace zaldeTia.Controllers;

public class HomeController : Controller
{
  public IActionResult Index()
  {
    return View();
  }
}
