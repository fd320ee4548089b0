/*
 * Manages library categories: a searchable list, create and edit with a check for duplicate names,
 * and soft delete. Every action works on the injected ErpDbContext, and rows flagged IsDeleted are
 * left out of the list and the duplicate checks and are answered with NotFound by Edit. The name
 * check only looks at categories that aren't deleted, so a deleted category's name can be used
 * again.
 */
using zaldeTia.Data;
using zaldeTia.Data.Tables.Library;
using zaldeTia.ViewModels.Library.Masters;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;

namespace zaldeTia.Controllers.Library
{
    public class LibCategoryController : LibraryBaseController
    {
        private readonly ErpDbContext _context;

        public LibCategoryController(ErpDbContext context)
        {
            _context = context;
        }

        public async Task<IActionResult> Index(string? search)
        {
            ViewData["PageTitle"] = "Categories";
            // Inactive categories still appear here; only soft-deleted ones are hidden.
            var q = _context.LibCategories.Where(x => !x.IsDeleted);
            if (!string.IsNullOrWhiteSpace(search)) q = q.Where(x => x.CategoryName.Contains(search));
            ViewBag.Search = search;
            return View(await q.OrderBy(x => x.CategoryName).Select(x => new LibCategoryVM
            {
                CategoryId = x.CategoryId,
                CategoryName = x.CategoryName,
                IsActive = x.IsActive
            }).ToListAsync());
        }

        public IActionResult Create()
        {
            ViewData["PageTitle"] = "Add Category";
            return View(new LibCategoryVM());
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> Create(LibCategoryVM vm)
        {
            if (!ModelState.IsValid) return View(vm);
            // The duplicate check compares names exactly against rows that aren't deleted. When it
            // finds a match, the form is shown again with an error instead of redirecting.
            var dup = await _context.LibCategories.AnyAsync(x => !x.IsDeleted && x.CategoryName == vm.CategoryName);
            if (dup) { TempData["Error"] = "Category already exists."; return View(vm); }

            // A new category always starts active.
            _context.LibCategories.Add(new LibCategory { CategoryName = vm.CategoryName, IsActive = true });
            await _context.SaveChangesAsync();
            TempData["Success"] = "Category created.";
            return RedirectToAction(nameof(Index));
        }

        public async Task<IActionResult> Edit(int id)
        {
            var cat = await _context.LibCategories.FindAsync(id);
            if (cat == null || cat.IsDeleted) return NotFound();
            ViewData["PageTitle"] = "Edit Category";
            return View(new LibCategoryVM { CategoryId = cat.CategoryId, CategoryName = cat.CategoryName, IsActive = cat.IsActive });
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> Edit(LibCategoryVM vm)
        {
            // The row is looked up before validation, so an unknown or deleted id gives NotFound
            // even when the model is invalid.
            var cat = await _context.LibCategories.FindAsync(vm.CategoryId);
            if (cat == null || cat.IsDeleted) return NotFound();
            if (!ModelState.IsValid) return View(vm);
            // The category's own row is excluded, so saving it without renaming it doesn't count
            // as a duplicate.
            var dup = await _context.LibCategories.AnyAsync(x => !x.IsDeleted && x.CategoryId != vm.CategoryId && x.CategoryName == vm.CategoryName);
            if (dup) { TempData["Error"] = "Category already exists."; return View(vm); }

            cat.CategoryName = vm.CategoryName;
            cat.IsActive = vm.IsActive;
            cat.UpdatedAt = DateTime.UtcNow;
            await _context.SaveChangesAsync();
            TempData["Success"] = "Category updated.";
            return RedirectToAction(nameof(Index));
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> Delete(int id)
        {
            var cat = await _context.LibCategories.FindAsync(id);
            // This lookup has no IsDeleted check, so deleting a category that is already deleted
            // just sets DeletedOn again.
            if (cat == null) return NotFound();
            // Book titles that point to this category aren't changed, and the book title forms
            // stop listing it because they show only active categories.
            cat.IsDeleted = true;
            cat.IsActive = false;
            cat.DeletedOn = DateTime.UtcNow;
            await _context.SaveChangesAsync();
            TempData["Info"] = "Category deleted.";
            return RedirectToAction(nameof(Index));
        }
    }
}
