/*
 * Reports fee collections, meaning positive credit entries in the student ledger, at three levels
 * of drill-down: months of the active academic year with the latest start date, the days of one
 * month, and the single entries of one day. Every query applies the same filters: academic year,
 * CreditAmount above zero, IsActive and not IsDeleted. Because of this, a day's entries add up to
 * its day row, and the day rows add up to their month row. Each action also places the academic
 * year id and a total in ViewData.
 */
using zaldeTia.Data;
using zaldeTia.ViewModels.School;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace zaldeTia.Controllers.School
{
    // ════════════════════════════════════════════════════════
    // SchCollectionSummaryController
    // ════════════════════════════════════════════════════════
    public class SchCollectionSummaryController : BaseSchoolController
    {
        /// <summary>
        /// The database context is supplied through the constructor, and all three report actions
        /// query it.
        /// </summary>
        private readonly ErpDbContext _context;

        public SchCollectionSummaryController(ErpDbContext context)
        {
            _context = context;
        }

        /// <summary>
        /// Answers with fixed text and does not touch the database.
        /// </summary>
        public IActionResult Ping()
        {
            return Content("SchCollectionSummaryController OK");
        }

        // ── Index: all months summary
        public async Task<IActionResult> Index()
        {
            // Takes the active year with the latest StartDate. If none matches,
            // FirstOrDefaultAsync yields 0, which the next check treats as "no year".
            var academicYearId = await _context.SchAcademicYears
                .Where(a => a.IsActive)
                .OrderByDescending(a => a.StartDate)
                .Select(a => a.AcademicYearId)
                .FirstOrDefaultAsync();

            // GrandTotal is set as the decimal 0m here, so the view gets the same type as the
            // summed total on the normal path.
            if (academicYearId == 0)
            {
                ViewData["GrandTotal"] = 0m;
                return View(new List<SchCollectionMonthSummaryVM>());
            }

            // Credit transactions = collections
            var data = await _context.SchStudentLedgers
                .Where(r => r.AcademicYearId == academicYearId
                         && r.CreditAmount > 0
                         && r.IsActive
                         && !r.IsDeleted)
                .GroupBy(r => new { r.TransactionDate.Year, r.TransactionDate.Month })
                .Select(g => new SchCollectionMonthSummaryVM
                {
                    Year = g.Key.Year,
                    Month = g.Key.Month,
                    MonthName = new DateTime(
                        g.Key.Year, g.Key.Month, 1)
                        .ToString("MMMM yyyy"),
                    ReceiptCount = g.Count(),
                    TotalAmount = g.Sum(x => x.CreditAmount)
                })
                .OrderBy(x => x.Year)
                .ThenBy(x => x.Month)
                .ToListAsync();

            ViewData["AcademicYearId"] = academicYearId;
            // The total is summed in memory from the monthly rows; for example, months totalling
            // 1200.50 and 800 give 2000.50, and an empty list gives 0.
            ViewData["GrandTotal"] = data.Sum(x => x.TotalAmount);
            return View(data);
        }

        // ── DaySummary: one month expanded
        public async Task<IActionResult> DaySummary(
     int academicYearId, int year, int month)
        {
            // A year or month of zero, which is also what a missing query value binds to, sends
            // the user back to the monthly list.
            if (year <= 0 || month <= 0)
                return RedirectToAction(nameof(Index));

            // The range is half-open, from the first of the month up to but not including the
            // first of the next month; for month 12, AddMonths rolls into month 1 of the next
            // year.
            var startDate = new DateTime(year, month, 1);
            var endDate = startDate.AddMonths(1);

            // Grouping on TransactionDate.Date puts entries made at different times of the same
            // day into one row; the academic year filter still applies inside the month.
            var data = await _context.SchStudentLedgers
                .Where(r => r.AcademicYearId == academicYearId
                         && r.CreditAmount > 0
                         && r.IsActive
                         && !r.IsDeleted
                         && r.TransactionDate >= startDate
                         && r.TransactionDate < endDate)
                .GroupBy(r => r.TransactionDate.Date)
                .Select(g => new SchCollectionDaySummaryVM
                {
                    Date = g.Key,
                    DayName = g.Key.ToString("dd MMM yyyy"),
                    ReceiptCount = g.Count(),
                    TotalAmount = g.Sum(x => x.CreditAmount)
                })
                .OrderBy(x => x.Date)
                .ToListAsync();

            ViewData["AcademicYearId"] = academicYearId;
            ViewData["Year"] = year;
            ViewData["Month"] = month;
            // Uses the same "MMMM yyyy" format as the month names on Index, so the heading matches
            // the row the user clicked.
            ViewData["MonthName"] = new DateTime(year, month, 1)
                .ToString("MMMM yyyy");
            // For the same academic year, this equals that month's TotalAmount on Index, since the
            // filters match and the date range covers exactly that calendar month.
            ViewData["GrandTotal"] = data.Sum(x => x.TotalAmount);
            return View(data);
        }

        // ── ReceiptList: one day expanded
        public async Task<IActionResult> ReceiptList(
            int academicYearId, DateTime date)
        {
            // Lists every credit entry for one day of the given academic year, with student,
            // fee template and payment mode flattened to display text and "—" where the link is
            // absent.
            var data = await _context.SchStudentLedgers
                .Where(r => r.AcademicYearId == academicYearId
                         && r.CreditAmount > 0
                         && r.IsActive
                         && !r.IsDeleted
                         && r.TransactionDate.Date == date.Date)
                .Select(r => new SchCollectionReceiptVM
                {
                    LedgerId = r.StudentLedgerId,
                    TransactionDate = r.TransactionDate,
                    ReferenceNo = r.ReferenceNo,

                    ReceiptNo = r.ReferenceNo ?? "",
                    BatchId = r.ReceiptId ?? 0,

                    StudentName = r.SchStudent != null
                        ? r.SchStudent.StudentName
                        : "—",
                    AdmissionNo = r.SchStudent != null
                        ? r.SchStudent.RegnNo
                        : "—",

                    FeeHead = r.SchFeeTemplate != null
                        ? r.SchFeeTemplate.TemplateName : "—",

                    PaymentMode = r.SchReceipt != null
                        ? r.SchReceipt.PaymentMode : "—",
                    Amount = r.CreditAmount,
                    Remarks = r.Description
                })
                .OrderBy(r => r.ReceiptNo)
                .ThenBy(r => r.AdmissionNo)
                .ToListAsync();

            ViewData["AcademicYearId"] = academicYearId;
            // The date is stored as it was bound, including any time part, while the query
            // compares only its Date component.
            ViewData["Date"] = date;
            // Rows reach the view ordered by ReceiptNo and then AdmissionNo; an entry with no
            // ReferenceNo has an empty ReceiptNo.
            ViewData["DayName"] = date.ToString("dd MMM yyyy");
            // Every credit entry of the day counts toward this total, because the query filters
            // only on CreditAmount > 0.
            ViewData["DayTotal"] = data.Sum(x => x.Amount);
            return View(data);
        }
    }
}
