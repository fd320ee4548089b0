/*
 * Records stock inward receipts, each a header row with date, supplier, invoice and remarks, plus
 * item lines with quantity and rate. Index filters receipts by text and date range and pages them
 * newest first. Create and Edit share one view and one view model. Create saves the header to
 * obtain its generated id before adding the lines, all in one transaction. Edit overwrites the
 * header and swaps all stored lines for the posted ones in a single save.
 */
using zaldeTia.Data.Tables.School;
using zaldeTia.Data;
using zaldeTia.ViewModels.School;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using X.PagedList.Extensions;

namespace zaldeTia.Controllers.School
{
    public class SchStkInwardController : Controller
    {
        private readonly ErpDbContext _db;
        public SchStkInwardController(ErpDbContext db)
        {
            _db = db;
        }

        // 📌 List
        public IActionResult Index(string search, DateTime? fromDate, DateTime? toDate, int? page)
        {
            int pageSize = 20;
            // A missing page number falls back to page 1; page size is fixed at 20.
            int pageNumber = page ?? 1;

            var query = _db.SchStkInwards.AsQueryable();

            // A blank or whitespace-only search adds no filter; otherwise a row matches if either
            // InvNo or Remarks contains the text.
            if (!string.IsNullOrWhiteSpace(search))
                query = query.Where(x => x.InvNo.Contains(search) || x.Remarks.Contains(search));

            if (fromDate.HasValue)
                query = query.Where(x => x.InwardDate >= fromDate.Value);

            // The upper bound is inclusive and compared as a full DateTime, time part included.
            if (toDate.HasValue)
                query = query.Where(x => x.InwardDate <= toDate.Value);

            // ToPagedList runs the filtered query here, fetching one page plus the total count.
            var data = query
                .OrderByDescending(x => x.InwardDate)
                .ToPagedList(pageNumber, pageSize);

            // The filter values go back to the view so the form and paging links keep them.
            ViewBag.Search = search;
            ViewBag.FromDate = fromDate;
            ViewBag.ToDate = toDate;

            return View(data);
        }

        // 📌 Create GET
        public IActionResult Create()
        {
            // Only active items are offered when a new receipt is started.
            ViewBag.Items = _db.SchItems.Where(x => x.IsActive).OrderBy(x => x.ItemName).ToList();
            var vm = new SchStkInwardCreateVM
            {
                InwardDate = DateTime.Today
            };

            // One empty line is added so the form opens with a single row to fill.
            vm.Items.Add(new SchStkInwardItemVM());
            return View(vm);
        }

        // 📌 Create POST
        [HttpPost]
        [ValidateAntiForgeryToken]
        public IActionResult Create(SchStkInwardCreateVM vm)
        {
            // Lines with ItemId 0 are left out first, so ItemIds 5, 5, 0, 0 flag only item 5;
            // blank rows never count as duplicates.
            var duplicates = vm.Items
    .Where(x => x.ItemId > 0)
    .GroupBy(x => x.ItemId)
    .Where(g => g.Count() > 1)
    .Select(g => g.Key)
    .ToList();

            if (duplicates.Count > 0)
            {
                ModelState.AddModelError("", "Duplicate items are not allowed in Stock Inward.");
            }
            if (!ModelState.IsValid)
            {
                // The item list is not posted back, so it is reloaded before the form is shown
                // again.
                ViewBag.Items = _db.SchItems.Where(x => x.IsActive).OrderBy(x => x.ItemName).ToList();
                return View(vm);
            }


            var master = new SchStkInward
            {
                InwardDate = vm.InwardDate,
                InvNo = vm.InvNo,
                SupplierName = vm.SupplierName,
                InvDt = vm.InvDt,
                Remarks = vm.Remarks,
                CreatedBy = 1
            };

            _db.SchStkInwards.Add(master);
            // The master row is saved first so the database assigns InwardId before the item lines
            // are built. Both saves share one transaction, so a failure on the second leaves no receipt.
            using var transaction = _db.Database.BeginTransaction();
            _db.SaveChanges();

            foreach (var it in vm.Items)
            {
                // A line with no item or a quantity of 0 or less is skipped; the header is still
                // saved even if every line is skipped.
                if (it.ItemId == 0 || it.Qty <= 0) continue;
                _db.SchStkInwardIts.Add(new SchStkInwardIt
                {
                    InwardId = master.InwardId,
                    ItemId = it.ItemId,
                    Qty = it.Qty,
                    Rate = it.Rate,
                    Remarks = it.Remarks
                });
            }

            _db.SaveChanges();
            transaction.Commit();
            ViewBag.Items = _db.SchItems.OrderBy(x => x.ItemName).ToList();
            return RedirectToAction(nameof(Index));
        }

        public IActionResult Edit(long id)
        {
            // Include loads the header's lines in the same query so they can be copied into the
            // view model.
            var master = _db.SchStkInwards
                .Include(x => x.Items)
                .FirstOrDefault(x => x.InwardId == id);

            if (master == null) return NotFound();

            var vm = new SchStkInwardCreateVM
            {
                InwardId = master.InwardId,
                InwardDate = master.InwardDate,
                SupplierName = master.SupplierName,
                InvNo = master.InvNo,
                InvDt = master.InvDt,
                Remarks = master.Remarks
            };

            foreach (var it in master.Items)
            {
                vm.Items.Add(new SchStkInwardItemVM
                {
                    ItemId = it.ItemId,
                    Qty = it.Qty,
                    Rate = it.Rate,
                    Remarks = it.Remarks
                });
            }

            // All items are listed, not only active ones, so a stored line whose item is now
            // inactive can still be shown.
            ViewBag.Items = _db.SchItems.OrderBy(x => x.ItemName).ToList();
            return View("Create", vm); // reuse same UI
        }


        [HttpPost]
        [ValidateAntiForgeryToken]
        public IActionResult Edit(SchStkInwardCreateVM vm)
        {
            if (!ModelState.IsValid)
            {
                ViewBag.Items = _db.SchItems.OrderBy(x => x.ItemName).ToList();
                return View("Create", vm);
            }

            // First throws if no row has this id, whereas the GET returns NotFound.
            var master = _db.SchStkInwards.First(x => x.InwardId == vm.InwardId);
            master.InwardDate = vm.InwardDate;
            master.InvNo = vm.InvNo;
            master.SupplierName = vm.SupplierName;
            master.InvDt = vm.InvDt;
            master.Remarks = vm.Remarks;

            // delete old items
            _db.SchStkInwardIts.RemoveRange(
                _db.SchStkInwardIts.Where(x => x.InwardId == vm.InwardId)
            );

            // insert new items
            foreach (var it in vm.Items)
            {
                // Posted lines are filtered the same way as in Create and take the existing
                // header's id.
                if (it.ItemId == 0 || it.Qty <= 0) continue;

                _db.SchStkInwardIts.Add(new SchStkInwardIt
                {
                    InwardId = vm.InwardId,
                    ItemId = it.ItemId,
                    Qty = it.Qty,
                    Rate = it.Rate,
                    Remarks = it.Remarks
                });
            }

            // This one save applies the header changes, the removal of the old lines and the
            // inserts together.
            _db.SaveChanges();
            ViewBag.Items = _db.SchItems.OrderBy(x => x.ItemName).ToList();
            return RedirectToAction(nameof(Index));
        }

    }
}
