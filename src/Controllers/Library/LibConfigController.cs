/*
 * Lists, edits and adds library key/value configuration rows, and only rows not soft-deleted are
 * shown or changed. Index orders rows by group and then by key. Save and Add write to the database
 * and then redirect to Index with a success or error message in TempData, so the outcome shows on
 * the next page.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using zaldeTia.Data;
using zaldeTia.Data.Tables.Library;

namespace zaldeTia.Controllers.Library
{
    public class LibConfigController : LibraryBaseController
    {
        private readonly ErpDbContext _context;
        public LibConfigController(ErpDbContext context) { _context = context; }

        public async Task<IActionResult> Index()
        {
            ViewData["PageTitle"] = "Library Configuration";
            var items = await _context.LibConfigs.Where(x => !x.IsDeleted)
                .OrderBy(x => x.ConfigGroup).ThenBy(x => x.ConfigKey).ToListAsync();
            return View(items);
        }

        [HttpPost, ValidateAntiForgeryToken]
        public async Task<IActionResult> Save(int configId, string configValue)
        {
            // Soft-deleted rows count as missing here, so their values cannot be changed through
            // this action.
            var c = await _context.LibConfigs.FirstOrDefaultAsync(x => x.ConfigId == configId && !x.IsDeleted);
            if (c == null) { TempData["Error"] = "Configuration not found."; return RedirectToAction("Index"); }
            // The posted value is stored as given, with no trimming or format check.
            c.ConfigValue = configValue;
            c.UpdatedAt   = DateTime.UtcNow;
            await _context.SaveChangesAsync();
            TempData["Success"] = "Configuration updated.";
            return RedirectToAction("Index");
        }

        [HttpPost, ValidateAntiForgeryToken]
        public async Task<IActionResult> Add(string configKey, string configValue, string configGroup, string description)
        {
            if (string.IsNullOrWhiteSpace(configKey)) { TempData["Error"] = "Config key is required."; return RedirectToAction("Index"); }
            var trimmedKey = configKey.Trim();
            // Duplicates are checked on the trimmed key against live rows only, so a key whose row
            // was soft-deleted can be added again, and " Rate " clashes with an existing "Rate".
            bool exists = await _context.LibConfigs.AnyAsync(x => x.ConfigKey == trimmedKey && !x.IsDeleted);
            if (exists) { TempData["Error"] = "Config key already exists."; return RedirectToAction("Index"); }
            _context.LibConfigs.Add(new LibConfig
            {
                ConfigKey   = configKey.Trim(), ConfigValue = configValue,
                ConfigGroup = configGroup, Description = description, IsActive = true
            });
            await _context.SaveChangesAsync();
            TempData["Success"] = "Configuration added.";
            return RedirectToAction("Index");
        }
    }
}
