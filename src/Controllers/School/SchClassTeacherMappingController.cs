/*
 * Manages which teacher is assigned to a class section for an academic year, covering listing,
 * creating, editing and deleting these mappings through the ErpDbContext. Index joins each mapping
 * to its teacher, class, section and year names, then passes column and URL settings through
 * ViewBag to a shared grid view. The GET and POST CreateEdit actions share one view, where an id
 * of zero means a new record. LoadDropdowns refills the select lists every time that view is
 * returned. Both save paths refuse a second mapping for the same class section and year before
 * writing.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Rendering;
using Microsoft.EntityFrameworkCore;
using zaldeTia.Data;
using zaldeTia.Data.Tables.School;
using zaldeTia.ViewModels.School;

namespace zaldeTia.Controllers.School
{
    public class SchClassTeacherMappingController : Controller
    {
        /// <summary>
        /// The context is supplied by dependency injection and used by every action; it is the only
        /// state the controller holds.
        /// </summary>
        private readonly ErpDbContext _context;

        public SchClassTeacherMappingController(ErpDbContext context)
        {
            _context = context;
        }
        public async Task<IActionResult> Index()
        {
            // These are inner joins, so a mapping whose teacher, class section, class, section or
            // year row is missing drops out of the list; the class column combines class and
            // section, e.g. "5 - A".
            var list = await (from ct in _context.SchClassTeachers
                              join t in _context.SchTeachers on ct.TeacherId equals t.TeacherId
                              join cs in _context.SchClassSections on ct.ClassSectionId equals cs.ClassSectionId
                              join c in _context.SchClasses on cs.ClassId equals c.ClassId
                              join s in _context.SchSections on cs.SectionId equals s.SectionId
                              join ay in _context.SchAcademicYears on ct.AcademicYearId equals ay.AcademicYearId
                              select new
                              {
                                  ct.ClassTeacherId,
                                  t.TeacherName,
                                  ClassName = c.ClassName + " - " + s.SectionName,
                                  ay.AcademicYearName
                              }).ToListAsync();

            ViewBag.PageTitle = "Class Teacher";
            ViewBag.CreateUrl = Url.Action("CreateEdit", "SchClassTeacherMapping");
            ViewBag.ExcelUrl = Url.Action("Excel", "SchClassTeacherMapping");
            ViewBag.PdfUrl = Url.Action("Pdf", "SchClassTeacherMapping");
            ViewBag.PrintUrl = Url.Action("Print", "SchClassTeacherMapping");
            ViewBag.IndexUrl = Url.Action("Index", "SchClassTeacherMapping");

            // Column keys must match property names of the anonymous rows above, since the grid
            // reads each cell's value by key.
            ViewBag.Columns = new[]
            {
            new { key = "TeacherName", Label = "Teacher" },
            new { key = "ClassName", Label = "Class" },
            new { key = "AcademicYearName", Label = "Academic Year" },
        };

            ViewBag.ShowActions = true;
            ViewBag.EditAction = "CreateEdit";
            ViewBag.DeleteAction = "Delete";
            // The grid builds its edit and delete links from this property of each row.
            ViewBag.IdProperty = "ClassTeacherId";

            return View(list);
        }

        // ================= CREATE / EDIT =================
        public async Task<IActionResult> CreateEdit(int id = 0)
        {
            var vm = new SchClassTeacherVM();

            // Any id of zero or below leaves the view model empty, so the form opens for a new
            // mapping.
            if (id > 0)
            {
                var entity = await _context.SchClassTeachers.FindAsync(id);
                if (entity == null) return NotFound();

                vm.ClassTeacherId = entity.ClassTeacherId;
                vm.TeacherId = entity.TeacherId;
                vm.ClassSectionId = entity.ClassSectionId;
                vm.AcademicYearId = entity.AcademicYearId;
            }

            // Select lists are not posted back, so they must be loaded before each render of the
            // form.
            await LoadDropdowns(vm);
            return View(vm);
        }

        [HttpPost]
        public async Task<IActionResult> CreateEdit(SchClassTeacherVM vm)
        {
            // Invalid input returns the same form with its lists reloaded and nothing saved.
            if (!ModelState.IsValid)
            {
                await LoadDropdowns(vm);
                return View(vm);
            }

            // A ClassTeacherId of zero marks a create, matching the default id of the GET action.
            if (vm.ClassTeacherId == 0)
            {
                // Only one mapping is allowed per class section and year, whichever teacher is
                // chosen.
                bool exists = await _context.SchClassTeachers
                    .AnyAsync(x =>
                        x.ClassSectionId == vm.ClassSectionId &&
                        x.AcademicYearId == vm.AcademicYearId);

                if (exists)
                {
                    TempData["Error"] = "Class teacher already assigned.";
                    await LoadDropdowns(vm);
                    return View(vm);
                }

                var entity = new SchClassTeacher
                {
                    TeacherId = vm.TeacherId,
                    ClassSectionId = vm.ClassSectionId,
                    AcademicYearId = vm.AcademicYearId,
                    CreatedAt = DateTime.Now,
                    CreatedBy = 1
                };

                _context.SchClassTeachers.Add(entity);
                TempData["Success"] = "Class teacher mapping created.";
            }
            else
            {
                // The record being edited is excluded, so saving it with the same section and year
                // is not counted as a duplicate.
                bool exists = await _context.SchClassTeachers
                    .AnyAsync(x =>
                        x.ClassSectionId == vm.ClassSectionId &&
                        x.AcademicYearId == vm.AcademicYearId &&
                        x.ClassTeacherId != vm.ClassTeacherId);

                if (exists)
                {
                    TempData["Error"] = "Class teacher already assigned.";
                    await LoadDropdowns(vm);
                    return View(vm);
                }

                var entity = await _context.SchClassTeachers.FindAsync(vm.ClassTeacherId);
                if (entity == null) return NotFound();

                entity.TeacherId = vm.TeacherId;
                entity.ClassSectionId = vm.ClassSectionId;
                entity.AcademicYearId = vm.AcademicYearId;
                entity.UpdatedAt = DateTime.Now;
                entity.UpdatedBy = 1;

                // The entity is already tracked from FindAsync, so its changed values are saved
                // either way.
                _context.SchClassTeachers.Update(entity);
                TempData["Success"] = "Class teacher mapping updated.";
            }

            // One save serves both branches; the success message set earlier survives the redirect
            // in TempData.
            await _context.SaveChangesAsync();
            return RedirectToAction(nameof(Index));
        }
        // ================= DELETE =================
        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> Delete(int id)
        {
            // An unknown id returns 404 rather than redirecting to the list.
            var entity = await _context.SchClassTeachers.FindAsync(id);
            if (entity == null) return NotFound();

            _context.SchClassTeachers.Remove(entity);
            await _context.SaveChangesAsync();

            TempData["Success"] = "Record deleted successfully.";
            return RedirectToAction(nameof(Index));
        }

        // ================= DROPDOWNS =================
        private async Task LoadDropdowns(SchClassTeacherVM vm)
        {
            // Only active teachers and years are offered, so an inactive one already stored on an
            // edited mapping will not appear in its list.
            vm.Teachers = await _context.SchTeachers
                .Where(x => x.IsActive)
                .Select(x => new SelectListItem
                {
                    Value = x.TeacherId.ToString(),
                    Text = x.TeacherName
                }).ToListAsync();

            // All class sections are offered, with no active filter, labelled class then section
            // in the same form as Index.
            vm.ClassSections = await (
         from cs in _context.SchClassSections
         join c in _context.SchClasses
             on cs.ClassId equals c.ClassId
         join s in _context.SchSections
             on cs.SectionId equals s.SectionId
         select new SelectListItem
         {
             Value = cs.ClassSectionId.ToString(),
             Text = c.ClassName + " - " + s.SectionName
         }
     ).ToListAsync();

            vm.AcademicYears = await _context.SchAcademicYears
                .Where(x => x.IsActive)
                .Select(x => new SelectListItem
                {
                    Value = x.AcademicYearId.ToString(),
                    Text = x.AcademicYearName
                }).ToListAsync();
        }
    }
}
