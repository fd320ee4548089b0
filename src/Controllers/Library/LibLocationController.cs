/*
 * Provides list, create, edit and soft-delete pages for library shelving locations, mapping
 * LibLocation rows to and from LibLocationVM. Rows marked deleted are hidden from the list and
 * rejected by Edit. Each change is saved at once and redirects to Index with a TempData message.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using zaldeTia.Data;
using zaldeTia.Data.Tables.Library;
using zaldeTia.ViewModels.Library.Masters;

namespace zaldeTia.Controllers.Library
{
    public class LibLocationController : LibraryBaseController
    {
        private readonly ErpDbContext _context;
        public LibLocationController(ErpDbContext context) { _context = context; }

        public async Task<IActionResult> Index(string search)
        {
            ViewData["PageTitle"] = "Locations / Racks";
            var q = _context.LibLocations.Where(x => !x.IsDeleted);
            // A blank or whitespace search shows every live location. Otherwise the untrimmed text
            // is matched as a substring of name, code, rack or shelf, and null code, rack or shelf
            // values are read as empty so they never match.
            if (!string.IsNullOrWhiteSpace(search))
                q = q.Where(x => x.LocationName.Contains(search) || (x.LocationCode ?? "").Contains(search) || (x.Rack ?? "").Contains(search) || (x.Shelf ?? "").Contains(search));
            ViewBag.Search = search;
            // Inactive locations are still listed; only deleted ones are left out.
            var list = await q.OrderBy(x => x.LocationName)
                .Select(x => new LibLocationVM { LocationId = x.LocationId, LocationCode = x.LocationCode, LocationName = x.LocationName, Rack = x.Rack, Shelf = x.Shelf, Description = x.Description, IsActive = x.IsActive })
                .ToListAsync();
            return View(list);
        }

        public IActionResult Create() { ViewData["PageTitle"] = "Add Location"; return View(new LibLocationVM()); }
        [HttpPost] [ValidateAntiForgeryToken]
        public async Task<IActionResult> Create(LibLocationVM vm)
        {
            if (!ModelState.IsValid) return View(vm);
            // New locations always start active, whatever IsActive value the form posted.
            _context.LibLocations.Add(new LibLocation { LocationCode = vm.LocationCode, LocationName = vm.LocationName, Rack = vm.Rack, Shelf = vm.Shelf, Description = vm.Description, IsActive = true });
            await _context.SaveChangesAsync();
            TempData["Success"] = "Location created.";
            return RedirectToAction("Index");
        }

        public async Task<IActionResult> Edit(int id)
        {
            var l = await _context.LibLocations.FindAsync(id); if (l == null || l.IsDeleted) return NotFound();
            ViewData["PageTitle"] = "Edit Location";
            return View(new LibLocationVM { LocationId = l.LocationId, LocationCode = l.LocationCode, LocationName = l.LocationName, Rack = l.Rack, Shelf = l.Shelf, Description = l.Description, IsActive = l.IsActive });
        }
        [HttpPost] [ValidateAntiForgeryToken]
        public async Task<IActionResult> Edit(LibLocationVM vm)
        {
            // The row is looked up before validation, so a missing or deleted id returns NotFound
            // even when the posted form is invalid.
            var l = await _context.LibLocations.FindAsync(vm.LocationId);
            if (l == null || l.IsDeleted) return NotFound();
            if (!ModelState.IsValid) return View(vm);
            l.LocationCode = vm.LocationCode; l.LocationName = vm.LocationName; l.Rack = vm.Rack; l.Shelf = vm.Shelf; l.Description = vm.Description; l.IsActive = vm.IsActive; l.UpdatedAt = DateTime.UtcNow;
            await _context.SaveChangesAsync();
            TempData["Success"] = "Location updated.";
            return RedirectToAction("Index");
        }

        [HttpPost] [ValidateAntiForgeryToken]
        public async Task<IActionResult> Delete(int id)
        {
            var l = await _context.LibLocations.FindAsync(id); if (l == null) return NotFound();
            // Deletion is soft: the row stays in the table, flagged deleted and inactive with a
            // UTC deletion time, so Index and Edit both skip it afterwards.
            l.IsDeleted = true; l.IsActive = false; l.DeletedOn = DateTime.UtcNow;
            await _context.SaveChangesAsync();
            TempData["Info"] = "Location deleted.";
            return RedirectToAction("Index");
        }
    }
}
