/*
 * Manages school class records through list, create, edit and delete actions over the SchClasses
 * set of ErpDbContext. Every lookup skips rows flagged IsDeleted, so deleting only sets that flag.
 * The create and edit posts both reject a name that matches another live class, ignoring case.
 * Each post passes its outcome message through TempData across a redirect.
 */
using zaldeTia.Data;
using zaldeTia.Data.Tables.School;
using zaldeTia.ViewModels.School;

using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;

namespace zaldeTia.Controllers.School
{
    public class SchClassController : BaseSchoolController
    {
        private readonly ErpDbContext _context;

        public SchClassController(ErpDbContext context)
        {
            _context = context;
        }

        // ================= INDEX =================

        public async Task<IActionResult> Index()
        {
            // Lists only non-deleted classes in DisplayOrder, with no paging. A null ClassName
            // becomes an empty string and IsActive becomes the text Active or Inactive.
            var data = await _context.SchClasses
                .Where(x => !x.IsDeleted)
                .OrderBy(x => x.DisplayOrder)
                .Select(x => new ClassIndexVM
                {
                    ClassId = x.ClassId,
                    ClassName = x.ClassName ?? "",
                    Status = x.IsActive ? "Active" : "Inactive"
                })
                .ToListAsync();

            return View(data);
        }

        // ================= CREATE =================

        public IActionResult Create()
        {
            // New classes start with IsActive checked in the form.
            return View(new ClassCreateVM { IsActive = true });
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> Create(ClassCreateVM vm)
        {
            if (!ModelState.IsValid)
                return View(vm);

            // Both names are lowercased, so "Grade 1" and "grade 1" collide. Soft-deleted rows are
            // ignored, as is any row whose id equals the posted ClassId.
            bool exists = await _context.SchClasses
                .AnyAsync(x => !x.IsDeleted && x.ClassId != vm.ClassId && x.ClassName.ToLower() == vm.ClassName.ToLower());

            if (exists)
            {
                // TempData keeps the message across the redirect. The GET Create then shows a new
                // form rather than the values just posted.
                TempData["Error"] = "Class already exists.";
                return RedirectToAction("Create");
            }

            var entity = new SchClass
            {
                ClassName = vm.ClassName,
                DisplayOrder = vm.DisplayOrder,
                IsActive = vm.IsActive,
                IsDeleted = false
            };

            _context.SchClasses.Add(entity);
            await _context.SaveChangesAsync();

            TempData["Success"] = "Class created successfully.";
            return RedirectToAction("Index");
        }

        // ================= EDIT =================

        public async Task<IActionResult> Edit(int id)
        {
            var entity = await _context.SchClasses
                .FirstOrDefaultAsync(x => x.ClassId == id && !x.IsDeleted);

            if (entity == null)
                return NotFound();

            var vm = new ClassCreateVM
            {
                ClassId = entity.ClassId,
                ClassName = entity.ClassName ?? "",
                DisplayOrder = entity.DisplayOrder,
                IsActive = entity.IsActive
            };

            return View(vm);
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> Edit(int id, ClassCreateVM vm)
        {
            // The route id and the posted ClassId must agree, otherwise the request gets a 400
            // before any database work.
            if (id != vm.ClassId)
                return BadRequest();

            if (!ModelState.IsValid)
                return View(vm);

            var entity = await _context.SchClasses
                .FirstOrDefaultAsync(x => x.ClassId == id && !x.IsDeleted);

            if (entity == null)
                return NotFound();

            // Excluding the edited class's own id lets it be saved with its unchanged name. A
            // case-insensitive clash with any other live class is still blocked.
            bool exists = await _context.SchClasses
                .AnyAsync(x => !x.IsDeleted && x.ClassId != vm.ClassId && x.ClassName.ToLower() == vm.ClassName.ToLower());

            if (exists)
            {
                TempData["Error"] = "Another class with the same name already exists.";
                return RedirectToAction("Edit", new { id });
            }

            // The entity was loaded tracked, so assigning its properties is enough for
            // SaveChangesAsync to write the update.
            entity.ClassName = vm.ClassName;
            entity.DisplayOrder = vm.DisplayOrder;
            entity.IsActive = vm.IsActive;

            await _context.SaveChangesAsync();

            TempData["Success"] = "Class updated successfully.";
            return RedirectToAction("Index");
        }

        // ================= SOFT DELETE =================

        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> Delete(int id)
        {
            // Sections are loaded with the class so their own IsDeleted flags can be checked in
            // memory below.
            var entity = await _context.SchClasses
                .Include(x => x.SchClassSections)
                .FirstOrDefaultAsync(x => x.ClassId == id && !x.IsDeleted);

            if (entity == null)
                return NotFound();

            // Check if class is being used in sections (soft-deleted pairings do not count)
            if (entity.SchClassSections != null && entity.SchClassSections.Any(x => !x.IsDeleted))
            {
                TempData["Error"] = "Cannot delete class with sections assigned.";
                return RedirectToAction("Index");
            }

            // The row stays in the table and is hidden by the !IsDeleted filters used by the other
            // actions.
            entity.IsDeleted = true;
            await _context.SaveChangesAsync();

            TempData["Success"] = "Class deleted successfully.";
            return RedirectToAction("Index");
        }
    }
}
