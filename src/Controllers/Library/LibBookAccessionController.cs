/*
 * Manages physical copies (accessions) of library book titles: it lists them with filters, creates
 * batches of numbered copies, and returns a title search as JSON. Index builds a query over
 * non-deleted accessions and returns at most the 500 newest. The GET of Create seeds a view model,
 * and Populate fills its dropdowns each time the form is shown. The POST checks the title, then,
 * inside an execution strategy and a serializable transaction, reads the prefix and sequence
 * config rows and raises the counter past any existing number for the current year. It then adds
 * one row per copy and saves the new counter in the same save as the rows.
 */
using zaldeTia.ViewModels.Library.Accession;
using zaldeTia.Data;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Rendering;
using Microsoft.EntityFrameworkCore;
using zaldeTia.Data.Tables.Library;

namespace zaldeTia.Controllers.Library
{
    public class LibBookAccessionController : LibraryBaseController
    {
        private readonly ErpDbContext _context;

        public LibBookAccessionController(ErpDbContext context)
        {
            _context = context;
        }

        public async Task<IActionResult> Index(string search, int? bookTitleId)
        {
            ViewData["PageTitle"] = "Book Accessions";
            // Soft-deleted accessions are excluded before any filter is applied.
            var q = _context.LibBookAccessions
                .Where(x => !x.IsDeleted)
                .Include(x => x.BookTitle).Include(x => x.Location)
                .AsQueryable();

            if (!string.IsNullOrWhiteSpace(search))
            {
                // A match on the accession number, the barcode (a null barcode counts as empty) or
                // the title text is enough to keep a row.
                q = q.Where(x => x.AccessionNumber.Contains(search) || (x.BarcodeValue ?? "").Contains(search) || x.BookTitle.Title.Contains(search));
            }

            if (bookTitleId.HasValue)
            {
                q = q.Where(x => x.BookTitleId == bookTitleId);
            }

            ViewBag.Search = search;
            ViewBag.BookTitleId = bookTitleId;
            // Lists active titles for the filter dropdown and marks the currently filtered title
            // as selected.
            ViewBag.BookTitles = await _context.LibBookTitles
                .Where(x => !x.IsDeleted && x.IsActive)
                .OrderBy(x => x.Title)
                .Select(x => new SelectListItem(x.Title, x.BookTitleId.ToString(), x.BookTitleId == bookTitleId))
                .ToListAsync();

            // Rows are ordered newest first by id and capped at 500; an accession with no title
            // shows an empty string.
            var data = await q.OrderByDescending(x => x.AccessionId)
                .Take(500)
                .Select(x => new LibAccessionIndexVM
                {
                    AccessionId = x.AccessionId,
                    AccessionNumber = x.AccessionNumber,
                    Title = x.BookTitle != null ? x.BookTitle.Title : "",
                    LocationName = x.Location != null ? x.Location.LocationName : null,
                    Condition = x.Condition,
                    Status = x.Status,
                    AcquisitionDate = x.AcquisitionDate,
                    PurchaseCost = x.PurchaseCost
                }).ToListAsync();
            return View(data);
        }

        public async Task<IActionResult> Create(int? bookTitleId)
        {
            ViewData["PageTitle"] = "Add Copies / Accession";
            // A null bookTitleId becomes 0, and Populate skips the title lookup for 0, so the
            // title list starts empty.
            var vm = new LibAccessionCreateVM { BookTitleId = bookTitleId ?? 0, AcquisitionDate = DateTime.Today };
            await Populate(vm);
            return View(vm);
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> Create(LibAccessionCreateVM vm)
        {
            if (!ModelState.IsValid)
            {
                await Populate(vm);
                return View(vm);
            }

            // The posted id is checked again, because it may name a title that is missing or
            // soft-deleted.
            var selectedBook = await _context.LibBookTitles
                .FirstOrDefaultAsync(x => x.BookTitleId == vm.BookTitleId && !x.IsDeleted);
            if (selectedBook == null)
            {
                ModelState.AddModelError(nameof(vm.BookTitleId), "Select a valid book title.");
                await Populate(vm);
                return View(vm);
            }

            // The strategy can run the whole delegate again after a transient failure, so every
            // read and write sits inside it.
            var strategy = _context.Database.CreateExecutionStrategy();
            try
            {
                await strategy.ExecuteAsync(async () =>
                {
                    // A retry starts from a clean context, so rows added by a failed attempt are not added twice.
                    _context.ChangeTracker.Clear();

                    // Serializable isolation means concurrent batches that read the same config
                    // rows and number range cannot both commit.
                    await using var transaction = await _context.Database.BeginTransactionAsync(
                        System.Data.IsolationLevel.Serializable);

                    var year = DateTime.Now.Year;
                    var prefixCfg = await _context.LibConfigs.FirstOrDefaultAsync(x => x.ConfigKey == "Accession.Prefix");
                    var seqCfg = await _context.LibConfigs.FirstOrDefaultAsync(x => x.ConfigKey == "Accession.Seq");
                    var prefix = prefixCfg?.ConfigValue ?? "ACC";
                    // If the value is missing or not a number, last stays 0.
                    int.TryParse(seqCfg?.ConfigValue, out var last);

                    // A missing sequence row is created here, and its value is overwritten with
                    // the final counter before saving.
                    if (seqCfg == null)
                    {
                        seqCfg = new LibConfig { ConfigKey = "Accession.Seq", ConfigValue = "0", ConfigGroup = "Accession" };
                        _context.LibConfigs.Add(seqCfg);
                    }

                    if (prefixCfg == null)
                    {
                        _context.LibConfigs.Add(new LibConfig { ConfigKey = "Accession.Prefix", ConfigValue = prefix, ConfigGroup = "Accession" });
                    }

                    // Only numbers shaped prefix-year- for the current local year are scanned. The
                    // stored sequence is never reset per year, so a new year continues from the
                    // config value.
                    var existingNos = await _context.LibBookAccessions
                        .Where(a => a.AccessionNumber.StartsWith(prefix + "-" + year + "-"))
                        .Select(a => a.AccessionNumber)
                        .ToListAsync();
                    foreach (var accNo in existingNos)
                    {
                        var parts = accNo.Split('-');
                        // The last dash-separated segment is used, so a prefix that contains
                        // dashes still parses. Example: if the config holds 5 and ACC-year-000012
                        // exists, last becomes 12 and the next copy gets 13.
                        if (parts.Length >= 3 && int.TryParse(parts[^1], out var num) && num > last)
                        {
                            last = num;
                        }
                    }

                    // A count of zero or less adds no rows, but the counter is still written.
                    for (int i = 0; i < vm.NumberOfCopies; i++)
                    {
                        last++;
                        // The number is padded to six digits, so 13 becomes ACC-year-000013;
                        // values above 999999 simply print more digits.
                        var accNo = $"{prefix}-{year}-{last:000000}";
                        // Throwing here rolls back the transaction, so none of the batch is saved;
                        // the catch below shows the message.
                        var conflict = await _context.LibBookAccessions.AnyAsync(a => a.AccessionNumber == accNo);
                        if (conflict)
                        {
                            throw new InvalidOperationException("Accession number conflict: " + accNo + ". Please retry.");
                        }

                        // The barcode and QR values both equal the accession number; a blank
                        // condition defaults to Good and every new copy starts as Available.
                        _context.LibBookAccessions.Add(new LibBookAccession
                        {
                            BookTitleId = vm.BookTitleId,
                            AccessionNumber = accNo,
                            BarcodeValue = accNo,
                            QrValue = accNo,
                            AcquisitionDate = vm.AcquisitionDate,
                            PurchaseCost = vm.PurchaseCost,
                            Condition = string.IsNullOrWhiteSpace(vm.Condition) ? "Good" : vm.Condition,
                            Status = "Available",
                            LocationId = vm.LocationId,
                            Notes = vm.Notes,
                            IsActive = true
                        });
                    }

                    // The counter stores the last number used and is committed with the new rows,
                    // so the two cannot drift apart.
                    seqCfg.ConfigValue = last.ToString();
                    seqCfg.UpdatedAt = DateTime.UtcNow;

                    await _context.SaveChangesAsync();
                    await transaction.CommitAsync();
                });
            }
            catch (Exception ex)
            {
                // Any failure, including retries that run out, is reported through TempData and
                // the form is shown again with its dropdowns rebuilt.
                TempData["Error"] = "Failed to create accessions: " + ex.Message;
                await Populate(vm);
                return View(vm);
            }

            TempData["Success"] = $"{vm.NumberOfCopies} copy/copies created with unique accession numbers.";
            // Returns to the list filtered to the title that just received copies.
            return RedirectToAction(nameof(Index), new { bookTitleId = vm.BookTitleId });
        }

        /// <summary>
        /// The title list holds at most the one chosen title; the location list holds all active
        /// locations, with the posted one selected.
        /// </summary>
        private async Task Populate(LibAccessionCreateVM vm)
        {
            vm.BookTitles = new List<SelectListItem>();
            if (vm.BookTitleId > 0)
            {
                var selected = await _context.LibBookTitles
                    .Where(x => !x.IsDeleted && x.BookTitleId == vm.BookTitleId)
                    .Select(x => new { x.BookTitleId, x.Title })
                    .FirstOrDefaultAsync();
                if (selected != null)
                {
                    vm.BookTitles.Add(new SelectListItem(selected.Title, selected.BookTitleId.ToString(), true));
                    vm.BookTitleName = selected.Title;
                }
            }

            vm.Locations = await _context.LibLocations
                .Where(x => !x.IsDeleted && x.IsActive)
                .OrderBy(x => x.LocationName)
                .Select(x => new SelectListItem(x.LocationName, x.LocationId.ToString(), x.LocationId == vm.LocationId))
                .ToListAsync();
        }

        [HttpGet]
        public async Task<IActionResult> SearchTitles(string q)
        {
            // A null query is treated as empty, and an empty term returns the first 30 active
            // titles by name.
            var term = (q ?? string.Empty).Trim();
            var query = _context.LibBookTitles
                .Where(x => !x.IsDeleted && x.IsActive);

            if (!string.IsNullOrWhiteSpace(term))
            {
                query = query.Where(x => x.Title.Contains(term) || (x.ISBN ?? "").Contains(term));
            }

            // Each row gets an id and a display text that adds the ISBN only when one is present.
            var rows = await query
                .OrderBy(x => x.Title)
                .Take(30)
                .Select(x => new
                {
                    id = x.BookTitleId,
                    text = x.Title + (string.IsNullOrEmpty(x.ISBN) ? "" : " (ISBN: " + x.ISBN + ")")
                })
                .ToListAsync();

            // The rows are wrapped under a results key.
            return Json(new { results = rows });
        }
    }
}
