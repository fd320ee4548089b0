/*
 * Records stock items handed out to a class for an academic year, in two create steps and a final
 * save. The GET Create fills the dropdown lists. The POST Create refuses a repeat of an active
 * distribution, then either loads a template's lines or lets the user pick items by hand. Save
 * checks the quantities against each item's OpStock, writes the header and its lines, and
 * subtracts the quantities from OpStock. Index and View read saved records back, showing "Manual"
 * where no template was used.
 */
using zaldeTia.Data;
using zaldeTia.Data.Tables.School;
using zaldeTia.ViewModels.School;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Rendering;
using Microsoft.EntityFrameworkCore;

namespace zaldeTia.Controllers.School
{
    public class SchStockDistributionController : BaseSchoolController
    {
        /// <summary>
        /// One context per request, shared by every action here; Save relies on it to track the
        /// item rows it changes.
        /// </summary>
        private readonly ErpDbContext _context;

        public SchStockDistributionController(ErpDbContext context)
        {
            _context = context;
        }

        // ==============================
        // INDEX
        // ==============================
        public async Task<IActionResult> Index()
        {
            // Only active distributions are listed, newest date first. The template name is read
            // through the navigation in the query, and rows without a template show "Manual".
            var data = await _context.SchStockDistributions
                .Where(x => x.IsActive)
                .Select(x => new StockDistributionIndexVM
                {
                    StockDistributionId = x.StockDistributionId,
                    DistributionDate = x.DistributionDate,
                    AcademicYearName = x.AcademicYear.AcademicYearName,
                    ClassName = x.Class.ClassName,
                    TemplateName = x.StockTemplate != null ? x.StockTemplate.TemplateName : "Manual",
                    Remarks = x.Remarks
                })
                .OrderByDescending(x => x.DistributionDate)
                .ToListAsync();

            return View(data);
        }

        // ==============================
        // CREATE / STEP 1
        // ==============================
        [HttpGet]
        public async Task<IActionResult> Create()
        {
            // Only the date is preset; the view reads the three lists below from ViewBag under
            // these names.
            var vm = new StockDistributionCreateVM
            {
                DistributionDate = DateTime.Today
            };

            ViewBag.AcademicYears = await _context.SchAcademicYears
                .Where(x => x.IsActive)
                .OrderByDescending(x => x.StartDate)
                .Select(x => new SelectListItem
                {
                    Value = x.AcademicYearId.ToString(),
                    Text = x.AcademicYearName
                })
                .ToListAsync();

            ViewBag.Classes = await _context.SchClasses
                .Where(x => x.IsActive)
                .OrderBy(x => x.DisplayOrder)
                .Select(x => new SelectListItem
                {
                    Value = x.ClassId.ToString(),
                    Text = x.ClassName
                })
                .ToListAsync();

            ViewBag.StockTemplates = await _context.SchStockTemplates
                .Where(x => x.IsActive)
                .OrderBy(x => x.TemplateName)
                .Select(x => new SelectListItem
                {
                    Value = x.StockTemplateId.ToString(),
                    Text = x.TemplateName
                })
                .ToListAsync();

            return View(vm);
        }

        // ==============================
        // CREATE / STEP 2 → ITEMS
        // ==============================
        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> Create(StockDistributionCreateVM vm)
        {
            // The redirect runs the GET Create again, which rebuilds the lists, but the values the
            // user entered are not sent back.
            if (!ModelState.IsValid)
                return RedirectToAction("Create");

            // A distribution counts as a repeat when year, class and template all match an active
            // one. EF Core compares a null template as equal to null by default, so a second
            // manual distribution for the same year and class is refused as well.
            bool alreadyExists = await _context.SchStockDistributions.AnyAsync(x =>
                x.AcademicYearId == vm.AcademicYearId &&
                x.ClassId == vm.ClassId &&
                x.StockTemplateId == vm.StockTemplateId &&
                x.IsActive);

            if (alreadyExists)
            {
                TempData["Error"] = "Stock already distributed for this class.";
                return RedirectToAction("Index");
            }

            // Carries the header fields into the Items view so they post back with the lines to
            // Save.
            var entryVm = new StockDistributionEntryVM
            {
                DistributionDate = vm.DistributionDate,
                AcademicYearId = (int)vm.AcademicYearId,
                ClassId = (int)vm.ClassId,
                StockTemplateId = vm.StockTemplateId,
                Remarks = vm.Remarks
            };

            // If template-based, load items
            if (vm.StockTemplateId != null)
            {
                // Template lines arrive with their set quantities, and AvailableQty shows OpStock
                // as it is now. Stock can change before Save, which is why Save reads it again.
                entryVm.Items = await _context.SchStockTemplateItems
                    .Where(x => x.StockTemplateId == vm.StockTemplateId)
                    .Select(x => new StockDistributionItemVM
                    {
                        ItemId = x.ItemId,
                        ItemName = x.Item.ItemName,
                        Quantity = x.Quantity,
                        AvailableQty = x.Item.OpStock
                    })
                    .ToListAsync();
            }
            else
            {
                // Manual: the user picks the items; each choice shows its stock on hand.
                ViewBag.Items = await _context.SchItems.OrderBy(x => x.ItemName).ToListAsync();
            }

            // Renders the Items view straight away instead of redirecting, so entryVm and
            // ViewBag.Items reach it without being stored.
            return View("Items", entryVm);
        }

        // ==============================
        // SAVE DISTRIBUTION (FINAL SAVE)
        // ==============================
        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> Save(StockDistributionEntryVM vm)
        {
            // Nothing is written when the list is empty.
            if (vm.Items == null || vm.Items.Count == 0)
            {
                TempData["Error"] = "No items selected for distribution.";
                return RedirectToAction("Index");
            }

            foreach (var item in vm.Items)
            {
                // An unknown ItemId gives 0, so any positive quantity for it fails the check
                // below.
                var available = await _context.SchItems
                    .Where(x => x.ItemId == item.ItemId)
                    .Select(x => x.OpStock)
                    .FirstOrDefaultAsync();

                // Each line must be at least 1, and the lines for one item together must not pass
                // the stored stock. For example, 6 and 6 against a stock of 10 are refused.
                if (item.Quantity <= 0 || vm.Items.Where(x => x.ItemId == item.ItemId).Sum(x => x.Quantity) > available)
                {
                    // Nothing has been saved at this point, but the user starts again from step 1
                    // and loses the lines entered.
                    TempData["Error"] = $"Insufficient stock for {item.ItemName}. Available: {available}";
                    return RedirectToAction("Create");
                }
            }

            // The header is active from the start, so the repeat check in the POST Create sees it
            // at once.
            var distribution = new SchStockDistribution
            {
                AcademicYearId = vm.AcademicYearId,
                ClassId = vm.ClassId,
                StockTemplateId = vm.StockTemplateId,
                DistributionDate = vm.DistributionDate,
                Remarks = vm.Remarks,
                IsActive = true
            };

            _context.SchStockDistributions.Add(distribution);
            // This first save generates StockDistributionId, which the item rows below need as
            // their foreign key. Both saves share one transaction, so a failed item save leaves no header.
            using var transaction = await _context.Database.BeginTransactionAsync();
            await _context.SaveChangesAsync();

            foreach (var item in vm.Items)
            {
                // Lines with no quantity get no row and change no stock.
                if (item.Quantity <= 0) continue;

                _context.SchStockDistributionItems.Add(
                    new SchStockDistributionItem
                    {
                        StockDistributionId = distribution.StockDistributionId,
                        ItemId = item.ItemId,
                        Quantity = item.Quantity
                    });

                // The context hands back the same tracked entity each time an item repeats. For
                // example, lines of 6 and 4 for one item take its OpStock from 10 to 0.
                var stockItem = await _context.SchItems
                    .FirstAsync(x => x.ItemId == item.ItemId);

                // Only the tracked entity changes here; the new value is written by the save
                // below.
                stockItem.OpStock -= item.Quantity;
            }

            // Writes all line rows and stock decrements in one go, inside the transaction opened
            // before the header save.
            await _context.SaveChangesAsync();
            // If anything fails before this point, disposing the uncommitted transaction rolls
            // back the header as well.
            await transaction.CommitAsync();

            TempData["Success"] = "Stock distributed successfully.";
            return RedirectToAction("Index");
        }

        // ==============================
        // VIEW (READ ONLY)
        // ==============================
        [HttpGet]
        public async Task<IActionResult> View(long id)
        {
            // Reads the header whatever its IsActive value, unlike Index, so a record that Index
            // hides can still be opened by id.
            var master = await _context.SchStockDistributions
                .Where(x => x.StockDistributionId == id)
                .Select(x => new
                {
                    x.StockDistributionId,
                    x.DistributionDate,
                    AcademicYear = x.AcademicYear.AcademicYearName,
                    Class = x.Class.ClassName,
                    TemplateName = x.StockTemplate != null
                        ? x.StockTemplate.TemplateName
                        : "Manual",
                    x.Remarks
                })
                .FirstOrDefaultAsync();

            // An unknown id gives 404 before the lines are queried.
            if (master == null)
                return NotFound();

            // Lines are read in a second query; item names come through the Item navigation.
            var items = await _context.SchStockDistributionItems
                .Where(x => x.StockDistributionId == id)
                .Select(x => new StockDistributionViewItemVM
                {
                    ItemName = x.Item.ItemName,
                    Quantity = x.Quantity
                })
                .ToListAsync();

            // Merges the header fields and the lines into the one model the read-only view
            // expects.
            var vm = new StockDistributionViewVM
            {
                StockDistributionId = master.StockDistributionId,
                DistributionDate = master.DistributionDate,
                AcademicYearName = master.AcademicYear,
                ClassName = master.Class,
                TemplateName = master.TemplateName,
                Remarks = master.Remarks,
                Items = items
            };

            return View(vm);
        }
    }
}
