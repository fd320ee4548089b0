/*
 * Builds a stock statement for one school item. Receipt lines from inward entries and issue lines
 * from distributions are projected into one row shape and merged. They are optionally filtered by
 * date range and ordered by date. A running balance is then added to each row in memory, and the
 * rows go to the view with the item name and filter values.
 */
using zaldeTia.Data;
using zaldeTia.ViewModels.School;
using Microsoft.AspNetCore.Mvc;

namespace zaldeTia.Controllers.School
{
    public class SchStkStatementController : Controller
    {
        private readonly ErpDbContext _db;

        public SchStkStatementController(ErpDbContext db)
        {
            _db = db;
        }

        public IActionResult Index(long itemId, DateTime? fromDate, DateTime? toDate)
        {
            var item = _db.SchItems.FirstOrDefault(x => x.ItemId == itemId);
            // An unknown item id returns 404 before any stock query runs.
            if (item == null) return NotFound();

            var inwardData = _db.SchStkInwardIts
                .Where(x => x.ItemId == itemId)
                .Select(x => new SchStockStatementVM
                {
                    TxnDate = x.Inward.InwardDate,
                    RefNo = x.Inward.InvNo,
                    InQty = x.Qty,
                    OutQty = 0,
                    Remarks = x.Remarks
                });

            var distData = _db.SchStockDistributionItems
                .Where(x => x.ItemId == itemId)
                .Select(x => new SchStockStatementVM
                {
                    TxnDate = x.StockDistribution.DistributionDate,
                    RefNo = x.StockDistribution.StockDistributionId.ToString(),
                    InQty = 0,
                    OutQty = x.Quantity,
                    Remarks = x.StockDistribution.Remarks
                });

            // Concat keeps duplicate rows, and the query stays unexecuted until ToList, so
            // filtering and ordering run in the database.
            var combinedQuery = inwardData.Concat(distData);

            if (fromDate.HasValue)
                combinedQuery = combinedQuery.Where(x => x.TxnDate >= fromDate.Value);

            if (toDate.HasValue)
                combinedQuery = combinedQuery.Where(x => x.TxnDate <= toDate.Value);

            // Rows must be in date order before the loop, because each balance adds onto every
            // earlier row.
            var data = combinedQuery.OrderBy(x => x.TxnDate)
                                    .ToList();

            // 🔥 Correct Balance Calculation
            // With a fromDate set, the running balance starts from the receipts less issues before it.
            decimal balance = fromDate.HasValue
                ? inwardData.Concat(distData).Where(x => x.TxnDate < fromDate.Value).Sum(x => x.InQty - x.OutQty)
                : 0;

            // Example: with an opening balance of 10, a receipt of 5 and then an issue of 3 give
            // balances of 15 and 12.
            foreach (var row in data)
            {
                balance += (row.InQty - row.OutQty);
                row.BalanceQty = balance;
            }

            ViewBag.ItemName = item.ItemName;
            ViewBag.ItemId = itemId;
            ViewBag.FromDate = fromDate;
            ViewBag.ToDate = toDate;

            return View(data);
        }
    }
}
