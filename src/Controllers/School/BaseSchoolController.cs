using Microsoft.AspNetCore.Mvc;

namespace zaldeTia.Controllers.School
{
  public abstract class BaseSchoolController : Controller
  {
    protected BaseSchoolController()
    {
      ViewData["Layout"] = "~/Views/Shared/Layouts/_SchoolLayout.cshtml";
      ViewData["ModuleName"] = "School";
    }
  }
}
