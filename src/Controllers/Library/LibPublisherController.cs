/*
 * Manages publisher records. Index lists undeleted publishers by name with an optional name
 * search, Create and Edit copy form fields onto the entity after a duplicate-name check, and
 * Delete marks a row deleted instead of removing it. Results reach the next page through the
 * TempData keys Error, Success and Info, and successful posts redirect to Index.
 */
using Microsoft.AspNetCore.Mvc;
using zaldeTia.Data;
using zaldeTia.Data.Tables.Library;
using zaldeTia.ViewModels.Library.Masters;
using Microsoft.EntityFrameworkCore;

namespace zaldeTia.Controllers.Library
{
    public class LibPublisherController : LibraryBaseController
    {
        private readonly ErpDbContext _context;

        public LibPublisherController(ErpDbContext context)
        {
            _context = context;
        }

        public async Task<IActionResult> Index(string search)
        {
            ViewData["PageTitle"] = "Publishers";

            // Only soft-deleted rows are hidden; inactive publishers still appear in the list.
            var query = _context.LibPublishers.Where(x => !x.IsDeleted);

            // A null, empty or whitespace-only search leaves the list unfiltered. Otherwise the
            // name must contain the text, and the database does the matching.
            if (!string.IsNullOrWhiteSpace(search))
                query = query.Where(x => x.PublisherName.Contains(search));

            ViewBag.Search = search;

            var list = await query
                .OrderBy(x => x.PublisherName)
                .Select(x => new LibPublisherVM
                {
                    PublisherId = x.PublisherId,
                    PublisherName = x.PublisherName,

                    ContactInfo = x.ContactInfo,
                    Address = x.Address,

                    IsActive = x.IsActive
                })
                .ToListAsync();

            return View(list);
        }

        public IActionResult Create()
        {
            ViewData["PageTitle"] = "Add Publisher";
            return View(new LibPublisherVM());
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> Create(LibPublisherVM vm)
        {
            if (!ModelState.IsValid)
                return View(vm);

            // Only undeleted publishers count, so a name held by a deleted publisher can be used
            // again.
            var exists = await _context.LibPublishers.AnyAsync(x => !x.IsDeleted && x.PublisherName == vm.PublisherName);
            if (exists)
            {
                TempData["Error"] = "Publisher already exists.";
                return View(vm);
            }

            // IsActive from the form is ignored here, and a new publisher always starts active.
            _context.LibPublishers.Add(new LibPublisher
            {
                PublisherName = vm.PublisherName,
                ContactInfo = vm.ContactInfo,
                Address = vm.Address,
                IsActive = true
            });
            await _context.SaveChangesAsync();
            TempData["Success"] = "Publisher created.";
            return RedirectToAction(nameof(Index));
        }

        public async Task<IActionResult> Edit(int id)
        {
            var entity = await _context.LibPublishers.FindAsync(id);
            // A soft-deleted publisher is treated like a missing one.
            if (entity == null || entity.IsDeleted) return NotFound();

            ViewData["PageTitle"] = "Edit Publisher";

            return View(new LibPublisherVM
            {
                PublisherId = entity.PublisherId,
                PublisherName = entity.PublisherName,

                ContactInfo = entity.ContactInfo,
                Address = entity.Address,

                IsActive = entity.IsActive
            });
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> Edit(LibPublisherVM vm)
        {
            // The lookup runs before model validation, so an unknown or deleted id returns
            // NotFound even when the form is invalid.
            var entity = await _context.LibPublishers.FindAsync(vm.PublisherId);
            if (entity == null || entity.IsDeleted) return NotFound();
            if (!ModelState.IsValid) return View(vm);

            // Excluding the publisher's own id lets it be saved with its unchanged name.
            var exists = await _context.LibPublishers.AnyAsync(x =>
                !x.IsDeleted && x.PublisherId != vm.PublisherId && x.PublisherName == vm.PublisherName);
            if (exists)
            {
                TempData["Error"] = "Publisher already exists.";
                return View(vm);
            }

            entity.PublisherName = vm.PublisherName;
            entity.ContactInfo = vm.ContactInfo;
            entity.Address = vm.Address;
            entity.IsActive = vm.IsActive;
            // UpdatedAt is stamped in UTC here; Create does not set it.
            entity.UpdatedAt = DateTime.UtcNow;
            await _context.SaveChangesAsync();
            TempData["Success"] = "Publisher updated.";
            return RedirectToAction(nameof(Index));
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> Delete(int id)
        {
            // The lookup does not check IsDeleted, so deleting an already-deleted publisher
            // succeeds again and overwrites DeletedOn.
            var entity = await _context.LibPublishers.FindAsync(id);
            if (entity == null) return NotFound();

            // The row stays in the table. IsDeleted hides it from Index, Edit and the duplicate
            // checks, and IsActive is cleared as well.
            entity.IsDeleted = true;
            entity.IsActive = false;
            entity.DeletedOn = DateTime.UtcNow;
            await _context.SaveChangesAsync();
            TempData["Info"] = "Publisher deleted.";
            return RedirectToAction(nameof(Index));
        }
    }
}
