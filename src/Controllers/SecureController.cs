/*
 * Base controller that sends any request without a UserId session value to the login page; setting
 * context.Result stops the action from running.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;

namespace zaldeTia.Controllers
{
  public class SecureController : Controller
  {
    public override void OnActionExecuting(ActionExecutingContext context)
    {
      if (context.HttpContext.Session.GetString("UserId") == null)
      {
        context.Result = new RedirectToActionResult("Login", "Auth", null);
      }

      base.OnActionExecuting(context);
    }
  }
}
