/*
 * Runs before each action of the library controllers, after the inherited OnActionExecuting. It
 * tags the session with the LIBRARY module and picks the library layout and module name for views.
 */
using Microsoft.AspNetCore.Mvc.Filters;

namespace zaldeTia.Controllers.Library
{
    public abstract class LibraryBaseController : SecureController
    {
        public override void OnActionExecuting(ActionExecutingContext context)
        {
            base.OnActionExecuting(context);

            // If the base has set a result, the action is short-circuited and nothing below is
            // applied.
            if (context.Result != null)
                return;

            if (string.IsNullOrEmpty(HttpContext.Session.GetString("CurrentModule")))
                HttpContext.Session.SetString("CurrentModule", "LIBRARY");

            ViewData["Layout"] = "~/Views/Shared/Layouts/_LibraryLayout.cshtml";
            ViewData["ModuleName"] = "Library";
        }
    }
}
