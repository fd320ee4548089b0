/*
 * Base for school controllers: before every action it selects the school layout and sets the
 * module label, and layout pages can read both from ViewData.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;

namespace zaldeTia.Controllers.School
{
  public abstract class BaseSchoolController : Controller
  {
    // Set per action: ViewData set in a constructor is replaced when MVC activates the controller.
    public override void OnActionExecuting(ActionExecutingContext context)
    {
      ViewData["Layout"] = "~/Views/Shared/Layouts/_SchoolLayout.cshtml";
      ViewData["ModuleName"] = "School";
      base.OnActionExecuting(context);
    }
  }
}
