/*
 * Lists, creates, edits and soft-deletes library authors through the EF Core context and maps rows
 * to LibAuthorVM for the views. Rows flagged IsDeleted are hidden from the list and from editing,
 * and an author name may not repeat among authors that are not deleted. Each successful POST
 * leaves a message in TempData and redirects to Index, while a failed validation or duplicate
 * check shows the form again with the values the user entered.
 */
using zaldeTia.Data;
using zaldeTia.Data.Tables.Library;
using zaldeTia.ViewModels.Library.Masters;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using System;

namespace zaldeTia.Controllers.Library
{
    public class LibAuthorController : LibraryBaseController
    {
        /// <summary>
        /// Injected context that every action reads from and saves through.
        /// </summary>
        private readonly ErpDbContext _context;

        public LibAuthorController(ErpDbContext context)
        {
            _context = context;
        }

        // INDEX
        public async Task<IActionResult> Index(string search)
        {
            ViewData["PageTitle"] = "Authors";

            // Only soft-deleted authors are filtered out; inactive authors still appear in the
            // list.
            var query = _context.LibAuthors
                .Where(x => !x.IsDeleted);

            // A null, empty or whitespace search keeps every author; otherwise only names
            // containing the text stay, so "ann" keeps "Joanna".
            if (!string.IsNullOrWhiteSpace(search))
            {
                query = query.Where(x =>
                    x.AuthorName.Contains(search));
            }

            // Passed back so the view can show the search text that was used.
            ViewBag.Search = search;

            var data = await query
                .OrderBy(x => x.AuthorName)
                .Select(x => new LibAuthorVM
                {
                    AuthorId = x.AuthorId,
                    AuthorName = x.AuthorName,
                    Remarks = x.Remarks,
                    IsActive = x.IsActive
                })
                .ToListAsync();

            return View(data);
        }

        // CREATE
        public IActionResult Create()
        {
            ViewData["PageTitle"] = "Add Author";
            return View(new LibAuthorVM());
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> Create(LibAuthorVM vm)
        {
            // An invalid form is shown again with what the user typed, and nothing is queried.
            if (!ModelState.IsValid)
                return View(vm);

            // Compares exact names among authors that are not deleted only, so a deleted author's
            // name can be used again.
            bool exists = await _context.LibAuthors.AnyAsync(x =>
                !x.IsDeleted &&
                x.AuthorName == vm.AuthorName);

            if (exists)
            {
                // The error goes into TempData even though the form is shown again in this same
                // response rather than redirected.
                TempData["Error"] = "Author already exists.";
                return View(vm);
            }

            // New authors always start active, whatever IsActive value the form posted.
            var entity = new LibAuthor
            {
                AuthorName = vm.AuthorName,
                Remarks = vm.Remarks,
                IsActive = true
            };

            _context.LibAuthors.Add(entity);
            await _context.SaveChangesAsync();

            TempData["Success"] = "Author created.";
            return RedirectToAction(nameof(Index));
        }

        // EDIT
        public async Task<IActionResult> Edit(int id)
        {
            // Looks up by primary key, and a soft-deleted author is answered as not found.
            var entity = await _context.LibAuthors.FindAsync(id);

            if (entity == null || entity.IsDeleted)
                return NotFound();

            ViewData["PageTitle"] = "Edit Author";

            return View(new LibAuthorVM
            {
                AuthorId = entity.AuthorId,
                AuthorName = entity.AuthorName,
                Remarks = entity.Remarks,
                IsActive = entity.IsActive
            });
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> Edit(LibAuthorVM vm)
        {
            // The author is loaded before validation, so an unknown or deleted id gets a 404 even
            // when the form is also invalid.
            var entity = await _context.LibAuthors.FindAsync(vm.AuthorId);

            if (entity == null || entity.IsDeleted)
                return NotFound();

            if (!ModelState.IsValid)
                return View(vm);

            // Leaves out the author's own row, so saving without changing the name does not count
            // as a duplicate.
            bool exists = await _context.LibAuthors.AnyAsync(x =>
                !x.IsDeleted &&
                x.AuthorId != vm.AuthorId &&
                x.AuthorName == vm.AuthorName);

            if (exists)
            {
                TempData["Error"] = "Author already exists.";
                return View(vm);
            }

            // The entity is tracked after FindAsync, so setting its properties is enough for
            // SaveChangesAsync to write the update.
            entity.AuthorName = vm.AuthorName;
            entity.Remarks = vm.Remarks;
            entity.IsActive = vm.IsActive;
            entity.UpdatedAt = DateTime.UtcNow;

            await _context.SaveChangesAsync();

            TempData["Success"] = "Author updated.";
            return RedirectToAction(nameof(Index));
        }

        // DELETE
        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> Delete(int id)
        {
            // IsDeleted is not checked here, so deleting an author that is already deleted marks
            // it again with a new DeletedOn.
            var entity = await _context.LibAuthors.FindAsync(id);

            if (entity == null)
                return NotFound();

            // Soft delete: the row stays in the table, but these flags hide it from Index and Edit
            // and also mark it inactive.
            entity.IsDeleted = true;
            entity.IsActive = false;
            entity.DeletedOn = DateTime.UtcNow;

            await _context.SaveChangesAsync();

            TempData["Info"] = "Author deleted.";
            return RedirectToAction(nameof(Index));
        }
    }
}
