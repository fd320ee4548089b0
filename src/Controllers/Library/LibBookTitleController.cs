/*
 * Manages library book titles: it lists them with search, category filter and per-title copy
 * counts, and it creates, edits and soft-deletes them. Every action reads and writes through the
 * injected ErpDbContext, and rows flagged IsDeleted are hidden from the list and answered with
 * NotFound by Edit. Both Create and Edit rebuild their category and publisher dropdowns through
 * BuildEditVm whenever they render a form, including after a failed validation. A title can't be
 * deleted while it still has any accession that isn't deleted.
 */
using zaldeTia.Data;
using zaldeTia.Data.Tables.Library;
using zaldeTia.ViewModels.Library.Masters;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Rendering;
using Microsoft.EntityFrameworkCore;

namespace zaldeTia.Controllers.Library
{
    public class LibBookTitleController : LibraryBaseController
    {
        private readonly ErpDbContext _context;

        public LibBookTitleController(ErpDbContext context)
        {
            _context = context;
        }

        public async Task<IActionResult> Index(string? search, int? categoryId)
        {
            ViewData["PageTitle"] = "Book Titles";
            // The query starts from titles that aren't soft-deleted, and the optional filters
            // below are added before it runs, so a search and a category filter apply together.
            var q = _context.LibBookTitles.Where(x => !x.IsDeleted).Include(x => x.Category).Include(x => x.Publisher).Include(x => x.Accessions).AsQueryable();
            // A null ISBN becomes an empty string, so for a non-blank search a title with no ISBN
            // can match only on its Title.
            if (!string.IsNullOrWhiteSpace(search)) q = q.Where(x => x.Title.Contains(search) || (x.ISBN ?? "").Contains(search));
            if (categoryId.HasValue) q = q.Where(x => x.CategoryId == categoryId);
            ViewBag.Search = search;
            ViewBag.CategoryId = categoryId;
            // The filter dropdown lists only active categories that aren't deleted, and it marks
            // the currently filtered category as selected so the choice stays shown after the page
            // reloads.
            ViewBag.Categories = await _context.LibCategories.Where(x => !x.IsDeleted && x.IsActive).OrderBy(x => x.CategoryName)
                .Select(x => new SelectListItem(x.CategoryName, x.CategoryId.ToString(), categoryId == x.CategoryId)).ToListAsync();

            // Copy counts skip deleted accessions. For example, with 5 accessions, 1 deleted and 2
            // of the rest with Status "Available", TotalCopies is 4 and AvailableCopies is 2.
            var list = await q.OrderBy(x => x.Title).Select(x => new LibBookTitleIndexVM
            {
                BookTitleId = x.BookTitleId,
                Title = x.Title,
                ISBN = x.ISBN,
                CategoryName = x.Category != null ? x.Category.CategoryName : null,
                PublisherName = x.Publisher != null ? x.Publisher.PublisherName : null,
                Language = x.Language,
                TotalCopies = x.Accessions.Count(a => !a.IsDeleted),
                AvailableCopies = x.Accessions.Count(a => !a.IsDeleted && a.Status == "Available"),
                IsActive = x.IsActive
            }).ToListAsync();
            return View(list);
        }

        public async Task<IActionResult> Create()
        {
            ViewData["PageTitle"] = "Add Book Title";
            // A blank view model still needs its dropdown lists filled before the form can render.
            return View(await BuildEditVm(new LibBookTitleEditVM()));
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> Create(LibBookTitleEditVM vm)
        {
            // Only the chosen ids come back in a post, so the dropdown lists are rebuilt before
            // the form is shown again with its errors.
            if (!ModelState.IsValid)
                return View(await BuildEditVm(vm));

            // A new title always starts active, whatever the form holds.
            _context.LibBookTitles.Add(new LibBookTitle
            {
                Title = vm.Title,
                Subtitle = vm.Subtitle,
                ISBN = vm.ISBN,
                Edition = vm.Edition,
                Language = vm.Language,
                PublicationYear = vm.PublicationYear,
                CategoryId = vm.CategoryId,
                PublisherId = vm.PublisherId,
                Description = vm.Description,
                IsActive = true
            });
            await _context.SaveChangesAsync();
            TempData["Success"] = "Book title created.";
            return RedirectToAction(nameof(Index));
        }

        public async Task<IActionResult> Edit(int id)
        {
            var entity = await _context.LibBookTitles.FindAsync(id);
            // FindAsync also returns soft-deleted rows, so they are answered here the same way as
            // a missing id.
            if (entity == null || entity.IsDeleted) return NotFound();
            ViewData["PageTitle"] = "Edit Book Title";
            var vm = new LibBookTitleEditVM
            {
                BookTitleId = entity.BookTitleId,
                Title = entity.Title,
                Subtitle = entity.Subtitle,
                ISBN = entity.ISBN,
                Edition = entity.Edition,
                Language = entity.Language,
                PublicationYear = entity.PublicationYear,
                CategoryId = entity.CategoryId,
                PublisherId = entity.PublisherId,
                Description = entity.Description,
                IsActive = entity.IsActive
            };
            return View(await BuildEditVm(vm));
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> Edit(LibBookTitleEditVM vm)
        {
            // The row is looked up before validation, so an unknown or deleted id gives NotFound
            // even when the model is invalid.
            var entity = await _context.LibBookTitles.FindAsync(vm.BookTitleId);
            if (entity == null || entity.IsDeleted) return NotFound();
            if (!ModelState.IsValid)
                return View(await BuildEditVm(vm));

            entity.Title = vm.Title;
            entity.Subtitle = vm.Subtitle;
            entity.ISBN = vm.ISBN;
            entity.Edition = vm.Edition;
            entity.Language = vm.Language;
            entity.PublicationYear = vm.PublicationYear;
            entity.CategoryId = vm.CategoryId;
            entity.PublisherId = vm.PublisherId;
            entity.Description = vm.Description;
            entity.IsActive = vm.IsActive;
            // Only this edit path sets UpdatedAt, and it uses UTC.
            entity.UpdatedAt = DateTime.UtcNow;
            await _context.SaveChangesAsync();
            TempData["Success"] = "Book title updated.";
            return RedirectToAction(nameof(Index));
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> Delete(int id)
        {
            // Accessions are loaded so the copy check below can run in memory. This lookup has no
            // IsDeleted filter, so it can also find a title that is already deleted.
            var entity = await _context.LibBookTitles.Include(t => t.Accessions).FirstOrDefaultAsync(t => t.BookTitleId == id);
            if (entity == null) return NotFound();
            // Deleted accessions don't block the delete; any other accession stops it and sends
            // the user back to the list with an error.
            if (entity.Accessions.Any(a => !a.IsDeleted))
            {
                TempData["Error"] = "Cannot delete title with existing copies.";
                return RedirectToAction(nameof(Index));
            }
            // The row is kept and only flagged, so Index and Edit hide it through their IsDeleted
            // checks.
            entity.IsDeleted = true;
            entity.IsActive = false;
            entity.DeletedOn = DateTime.UtcNow;
            await _context.SaveChangesAsync();
            TempData["Info"] = "Book title deleted.";
            return RedirectToAction(nameof(Index));
        }

        /// <summary>
        /// The dropdowns are refilled on the given view model, and each option is marked selected
        /// when its id equals the model's CategoryId or PublisherId. Inactive or deleted categories
        /// and publishers are left out, so an id pointing to one of them gets no selected option.
        /// </summary>
        private async Task<LibBookTitleEditVM> BuildEditVm(LibBookTitleEditVM vm)
        {
            vm.Categories = await _context.LibCategories.Where(x => !x.IsDeleted && x.IsActive).OrderBy(x => x.CategoryName)
                .Select(x => new SelectListItem(x.CategoryName, x.CategoryId.ToString(), x.CategoryId == vm.CategoryId)).ToListAsync();
            vm.Publishers = await _context.LibPublishers.Where(x => !x.IsDeleted && x.IsActive).OrderBy(x => x.PublisherName)
                .Select(x => new SelectListItem(x.PublisherName, x.PublisherId.ToString(), x.PublisherId == vm.PublisherId)).ToListAsync();
            return vm;
        }
    }
}
