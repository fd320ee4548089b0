/*
 * Builds a searchable, paged stock summary of school items, with each item's total inward and
 * distributed quantities summed by subqueries. The query is filtered by name, counted, ordered and
 * paged, and only then loaded. The balance is set in memory, and paging state goes to the view
 * through ViewBag.
 */
using zaldeTia.Data;
using zaldeTia.ViewModels.School;
using Microsoft.AspNetCore.Mvc;

namespace zaldeTia.Controllers.School
{
    public class SchStkSummaryController : Controller
    {
        private readonly ErpDbContext _db;
        public SchStkSummaryController(ErpDbContext db) { _db = db; }


        public IActionResult Index(string search, int page = 1, int pageSize = 10)
        {
            // Casting to decimal? makes an item with no rows sum to null, which becomes 0.
            var data = _db.SchItems.Select(item => new SchStockSummaryVM
            {
                ItemId = item.ItemId,
                ItemName = item.ItemName ?? string.Empty,
                TotalInward = _db.SchStkInwardIts
                                .Where(x => x.ItemId == item.ItemId)
                                .Sum(x => (decimal?)x.Qty) ?? 0,
                TotalDistributed = _db.SchStockDistributionItems
                                    .Where(x => x.ItemId == item.ItemId)
                                    .Sum(x => (decimal?)x.Quantity) ?? 0
            });

            if (!string.IsNullOrWhiteSpace(search))
            {
                data = data.Where(x => x.ItemName.Contains(search));
            }

            // The count runs after the filter but before paging, so it covers every matching item.
            int total = data.Count();

            // With page 3 and pageSize 10, this skips 20 rows and takes 10.
            var paged = data.OrderBy(x => x.ItemName)
                            .Skip((page - 1) * pageSize)
                            .Take(pageSize)
                            .ToList();

            // With 50 inward and 20 distributed, the balance is 30.
            paged.ForEach(x => x.BalanceQty = x.TotalInward - x.TotalDistributed);

            ViewBag.Page = page;
            ViewBag.PageSize = pageSize;
            ViewBag.TotalCount = total;
            ViewBag.Search = search;

            return View(paged);
        }
    }
}
