/*
 * Maintains school sections with list, create, edit and delete actions over ErpDbContext, using
 * SectionCreateVM as the form model for both create and edit. Each write copies the three editable
 * fields onto an entity, saves, sets a TempData message and redirects to Index. Index lists every
 * section, active or not, ordered by DisplayOrder. Deletion removes the row outright, but it is
 * refused while any class-section row still references the section.
 */
using zaldeTia.Data;
using zaldeTia.Data.Tables.School;
using zaldeTia.ViewModels.School;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;

namespace zaldeTia.Controllers.School
{
    public class SchSectionController : BaseSchoolController
    {
        private readonly ErpDbContext _context;

        public SchSectionController(ErpDbContext context)
        {
            _context = context;
        }

        // GET: SchSection/Index
        public async Task<IActionResult> Index()
        {
            var items = await _context.SchSections
                .OrderBy(s => s.DisplayOrder)
                .Select(s => new SectionIndexVM
                {
                    SectionId = s.SectionId,
                    SectionName = s.SectionName,
                    DisplayOrder = s.DisplayOrder,
                    Status = (s.IsActive ? "Active" : "Inactive")
                })
                .ToListAsync();

            return View(items);
        }

        // GET: SchSection/Create
        public IActionResult Create()
        {
            return View(new SectionCreateVM());
        }

        // POST: SchSection/Create
        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> Create(SectionCreateVM vm)
        {
            if (!ModelState.IsValid)
                return View(vm);

            // Only the name, order and active flag come from the form; SectionId is not taken from
            // the posted data.
            var entity = new SchSection
            {
                SectionName = vm.SectionName,
                DisplayOrder = vm.DisplayOrder,
                IsActive = vm.IsActive
            };

            _context.SchSections.Add(entity);
            await _context.SaveChangesAsync();

            // TempData survives the redirect, so the message is there for the Index request that
            // follows.
            TempData["SuccessMessage"] = "Section created successfully.";
            return RedirectToAction(nameof(Index));
        }

        // GET: SchSection/Edit/5
        public async Task<IActionResult> Edit(int id)
        {
            var entity = await _context.SchSections.FindAsync(id);
            if (entity == null)
                return NotFound();


            var vm = new SectionCreateVM
            {
                SectionName = entity.SectionName,
                DisplayOrder = entity.DisplayOrder,
                IsActive = entity.IsActive

            };

            // The view model is filled without the id, so the id reaches the view separately
            // through ViewBag.
            ViewBag.SectionId = entity.SectionId;

            return View(vm);
        }

        // POST: SchSection/Edit/5
        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> Edit(int id, SectionCreateVM vm)
        {
            if (!ModelState.IsValid)
                return View(vm);

            // The entity is loaded by the route id and tracked, so assigning its fields below is
            // enough for SaveChangesAsync to write the changes.
            var entity = await _context.SchSections.FindAsync(id);
            if (entity == null)
                return NotFound();

            entity.SectionName = vm.SectionName;
            entity.DisplayOrder = vm.DisplayOrder;
            entity.IsActive = vm.IsActive;

            await _context.SaveChangesAsync();

            TempData["SuccessMessage"] = "Section Updated successfully.";
            return RedirectToAction(nameof(Index));
        }

        // POST: SchSection/Delete/5
        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> Delete(int id)
        {
            var entity = await _context.SchSections.FindAsync(id);
            if (entity == null)
                return NotFound();

            // Prevent delete if section is used in class-section
            var isUsed = await _context.SchClassSections
                .AnyAsync(cs => cs.SectionId == id);

            if (isUsed)
            {
                TempData["ErrorMessage"] = "This section is already used and cannot be deleted.";
                return RedirectToAction(nameof(Index));
            }

            _context.SchSections.Remove(entity);
            await _context.SaveChangesAsync();

            TempData["SuccessMessage"] = "Section Deleted successfully.";
            return RedirectToAction(nameof(Index));
        }
    }
}
