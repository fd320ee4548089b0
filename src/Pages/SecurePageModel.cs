/*
 * A base page model that checks the session before any page handler runs, and sends the request to
 * the Auth controller's Login action when the USER value is missing.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;
using Microsoft.AspNetCore.Mvc.RazorPages;

namespace zaldeTia.Pages
{
    public class SecurePageModel : PageModel
    {
        public override void OnPageHandlerExecuting(PageHandlerExecutingContext context)
        {
            var userId = context.HttpContext.Session.GetString("USER");

            Console.WriteLine("--- DEBUG: User Session is: '" + userId + "' ---");

            // Null and empty both count as signed out; setting Result stops the handler from
            // running.
            if (string.IsNullOrEmpty(userId))
            {
                context.Result = new RedirectToActionResult("Login", "Auth", null);
                return;
            }
            base.OnPageHandlerExecuting(context);
        }
    }
}
