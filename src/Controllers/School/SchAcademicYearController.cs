/*
 * Lists, creates, edits and deletes academic years for the school module through the injected
 * database context. Every action first passes the session check in OnActionExecuting, and the base
 * class then sets the school layout. Edit reuses the create view model. POST actions put their
 * outcome in TempData and redirect, so the message appears on the next page.
 */
using zaldeTia.Data;
using zaldeTia.Data.Tables.School;
using zaldeTia.ViewModels.School;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;
using Microsoft.EntityFrameworkCore;

namespace zaldeTia.Controllers.School
{
  public class SchAcademicYearController : BaseSchoolController
  {
    private readonly ErpDbContext _context;

    public SchAcademicYearController(ErpDbContext context)
    {
      _context = context;
    }

    /// <summary>
    /// Same login check as SecureController; base is still called, so the school layout values are
    /// set even when the request is being redirected.
    /// </summary>
    public override void OnActionExecuting(ActionExecutingContext context)
    {
      if (context.HttpContext.Session.GetString("UserId") == null)
      {
        context.Result = new RedirectToActionResult("Login", "Auth", null);
      }

      base.OnActionExecuting(context);
    }

    // ============================================================
    // INDEX – strongly typed
    // ============================================================
    public async Task<IActionResult> Index()
    {
      // Newest start date first; a null name shows as empty and the flag becomes Active or
      // Inactive.
      var data = await _context.SchAcademicYears
          .OrderByDescending(x => x.StartDate)
          .Select(x => new AcademicYearIndexVM
          {
            AcademicYearId = x.AcademicYearId,
            AcademicYearName = x.AcademicYearName ?? "",
            StartDate = x.StartDate,
            EndDate = x.EndDate,
            Status = x.IsActive ? "Active" : "Inactive"
          })
          .ToListAsync();

      return View(data);
    }

    // ============================================================
    // CREATE – GET
    // ============================================================
    public IActionResult Create()
    {
      return View(new AcademicYearCreateVM());
    }

    // ============================================================
    // CREATE – POST
    // ============================================================
    [HttpPost]
    [ValidateAntiForgeryToken]
    public async Task<IActionResult> Create(AcademicYearCreateVM vm)
    {
      if (!ModelState.IsValid)
        return View(vm);
      // The duplicate check ignores case and treats a null stored name as empty, so "Year A"
      // blocks "year a".
      bool exists = await _context.SchAcademicYears
                    .AnyAsync(s =>
                            (s.AcademicYearName ?? "").ToLower() ==
                            vm.AcademicYearName.ToLower());

      if (exists)
      {
        TempData["Error"] = "Academic Year already exists.";
        // Redirects instead of returning the view, so the form comes back empty and the error
        // travels in TempData.
        return RedirectToAction("Create");
      }
      // StartDate and EndDate are read with .Value, which throws if either is null, so this step
      // depends on the validation above having filled both.
      var entity = new SchAcademicYear
      {
        AcademicYearName = vm.AcademicYearName,
        StartDate = vm.StartDate.Value,
        EndDate = vm.EndDate.Value,
        IsActive = vm.IsActive
      };

      _context.SchAcademicYears.Add(entity);
      await _context.SaveChangesAsync();

      TempData["Success"] = "Academic Year created successfully.";
      return RedirectToAction("Index");
    }

    // ============================================================
    // EDIT – GET
    // ============================================================
    public async Task<IActionResult> Edit(int id)
    {
      // FindAsync looks up by primary key; an unknown id gives 404.
      var entity = await _context.SchAcademicYears.FindAsync(id);
      if (entity == null)
        return NotFound();

      var vm = new AcademicYearCreateVM
      {
        AcademicYearId = entity.AcademicYearId,
        AcademicYearName = entity.AcademicYearName ?? "",
        StartDate = entity.StartDate,
        EndDate = entity.EndDate,
        IsActive = entity.IsActive

      };

      return View(vm);
    }

    // ============================================================
    // EDIT – POST
    // ============================================================
    [HttpPost]
    [ValidateAntiForgeryToken]
    public async Task<IActionResult> Edit(int id, AcademicYearCreateVM vm)
    {
      // Route id and form id must agree, otherwise the result is 400, so a posted form cannot
      // change a different row than the URL names.
      if (id != vm.AcademicYearId)
        return BadRequest();

      if (!ModelState.IsValid)
        return View(vm);

      var entity = await _context.SchAcademicYears.FindAsync(id);
      if (entity == null)
        return NotFound();

      // Only the dates and the active flag are copied; the stored name stays as it was.
      entity.StartDate = vm.StartDate.Value;
      entity.EndDate = vm.EndDate.Value;
      entity.IsActive = vm.IsActive;

      await _context.SaveChangesAsync();

      TempData["Success"] = "Academic Year updated successfully.";
      return RedirectToAction("Index");
    }

    // ============================================================
    // DELETE
    // ============================================================
    [HttpPost]
    [ValidateAntiForgeryToken]
    public async Task<IActionResult> Delete(int id)
    {
      // A missing row gives 404 before any remove is attempted.
      var entity = await _context.SchAcademicYears.FindAsync(id);
      if (entity == null)
        return NotFound();

      _context.SchAcademicYears.Remove(entity);
      await _context.SaveChangesAsync();

      TempData["Success"] = "Academic Year deleted successfully.";
      return RedirectToAction("Index");
    }
  }
}
