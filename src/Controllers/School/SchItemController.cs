/*
 * Manages school items through list, create, edit and soft-delete actions, all working on the
 * SchItems set of the injected ErpDbContext. Index turns active rows into SchItemIndexVM, then
 * searches, counts and pages them. Create and Edit bind the SchItem entity directly and redirect
 * to Index after saving. Delete only clears IsActive, so a removed item drops out of Index but
 * stays in the table.
 */
using zaldeTia.Data;
using zaldeTia.Data.Tables.School;
using zaldeTia.ViewModels.School;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;

namespace zaldeTia.Controllers.School
{
    public class SchItemController : Controller
    {
        private readonly ErpDbContext _context;

        public SchItemController(ErpDbContext context)
        {
            _context = context;
        }

        public async Task<IActionResult> Index(string search, int page = 1, int pageSize = 10)
        {
            // Only active items pass this filter, so the Status text built below is always Active
            // in this listing. Null names and categories become empty strings so the search can
            // call Contains on them.
            var query = _context.SchItems
                .Where(i => i.IsActive)
                .Select(i => new SchItemIndexVM
                {
                    ItemId = i.ItemId,
                    ItemName = i.ItemName ?? "",
                    Category = i.Category ?? "",
                    UnitName = i.UnitName ?? "",
                    OpStock = i.OpStock,
                    Status = i.IsActive ? "Active" : "Inactive"
                });

            if (!string.IsNullOrWhiteSpace(search))
            {
                query = query.Where(x => x.ItemName.Contains(search) || x.Category.Contains(search));
            }

            // This count runs after the search filter but before paging, so the total covers every
            // match for the pager, not just the current page.
            var totalCount = await query.CountAsync();

            var items = await query
                .OrderBy(x => x.ItemName)
                .Skip((page - 1) * pageSize)
                .Take(pageSize)
                .ToListAsync();

            ViewBag.Page = page;
            ViewBag.PageSize = pageSize;
            ViewBag.TotalCount = totalCount;
            ViewBag.Search = search;

            return View(items);
        }

        public IActionResult Create()
        {
            return View(new SchItem());
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> Create(SchItem model)
        {
            if (!ModelState.IsValid)
            {
                return View(model);
            }

            _context.SchItems.Add(model);
            await _context.SaveChangesAsync();

            return RedirectToAction(nameof(Index));
        }

        public async Task<IActionResult> Edit(long id)
        {
            var model = await _context.SchItems.FindAsync(id);
            if (model == null)
            {
                return NotFound();
            }

            return View(model);
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> Edit(SchItem model)
        {
            if (!ModelState.IsValid)
            {
                return View(model);
            }

            // Update attaches the posted entity and marks it modified, so every mapped column is
            // written from the form values, keyed by ItemId.
            _context.SchItems.Update(model);
            await _context.SaveChangesAsync();

            return RedirectToAction(nameof(Index));
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> Delete(long id)
        {
            var model = await _context.SchItems.FindAsync(id);
            if (model == null)
            {
                return NotFound();
            }

            // Soft delete
            model.IsActive = false;
            await _context.SaveChangesAsync();

            return RedirectToAction(nameof(Index));
        }
    }
}
