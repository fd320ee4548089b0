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
        private readonly ErpDbContext _context;

        public SchCollectionSummaryController(ErpDbContext context)
        {
            _context = context;
        }

        public IActionResult Ping()
        {
            return Content("SchCollectionSummaryController OK");
        }

        // ── Index: all months summary
        public async Task<IActionResult> Index()
        {
            // Takes the first year flagged both active and current. If none matches,
            // FirstOrDefaultAsync yields 0, which the next check treats as "no year".
            var academicYearId = await _context.SchAcademicYears
                .Where(a => a.IsActive && a.IsCurrent)
                .Select(a => a.AcademicYearId)
                .FirstOrDefaultAsync();

            // With no current year the view still gets an empty list and a zero total, so it
            // renders without a query.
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

            // Passed on so the month and day drill-down links query the same year.
            ViewData["AcademicYearId"] = academicYearId;
            // Summed in memory over the already-grouped months, so it equals the sum of the rows
            // shown.
            ViewData["GrandTotal"] = data.Sum(x => x.TotalAmount);
            return View(data);
        }

        // ── DaySummary: one month expanded
        public async Task<IActionResult> DaySummary(
     int academicYearId, int year, int month)
        {
            // Guards only against zero or negative values. A month above 12 still reaches the
            // DateTime constructor below and throws.
            if (year <= 0 || month <= 0)
                return RedirectToAction(nameof(Index));

            var startDate = new DateTime(year, month, 1);
            var endDate = startDate.AddMonths(1);

            // Same credit-entry filter as Index, narrowed to the half-open range [1st of month,
            // 1st of next month). For month 2 of 2024 that is 1 Feb 00:00 up to but excluding 1
            // Mar 00:00, so entries late on the last day are kept.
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

            // Echoed back for the view's headings and links to the day-level receipt list.
            ViewData["AcademicYearId"] = academicYearId;
            ViewData["Year"] = year;
            ViewData["Month"] = month;
            ViewData["MonthName"] = new DateTime(year, month, 1)
                .ToString("MMMM yyyy");
            ViewData["GrandTotal"] = data.Sum(x => x.TotalAmount);
            return View(data);
        }

        // ── ReceiptList: one day expanded
        public async Task<IActionResult> ReceiptList(
            int academicYearId, DateTime date)
        {
            // Lists every credit entry for one day of the given academic year, with student,
            // class, section and fee type flattened to display text and "—" where the link is
            // absent. Refunds are still included and counted in the day total.
            var data = await _context.SchStudentLedgers
                .Where(r => r.AcademicYearId == academicYearId
                         && r.CreditAmount > 0
                         && r.IsActive
                         && !r.IsDeleted
                         && r.TransactionDate.Date == date.Date)
                .Select(r => new SchCollectionReceiptVM
                {
                    LedgerId = r.LedgerId,
                    TransactionDate = r.TransactionDate,
                    ReferenceNo = r.ReferenceNo,
                    VoucherType
                        = r.TransactionType == "Refund"
                        ? "Refund" : "Receipt",

                    ReceiptNo = r.ReferenceNo ?? "",
                    ReceiptType = r.ReferenceType,
                    BatchId = r.ReferenceId ?? 0,

                    StudentName = r.Student != null
                        ? r.Student.FirstName +
                          " " + r.Student.LastName
                        : "—",
                    AdmissionNo = r.Student != null
                        ? r.Student.AdmissionNo
                        : "—",

                    ClassName = r.Class != null
                        ? r.Class.ClassName : "—",
                    SectionName = r.Section != null
                        ? r.Section.SectionName : "—",

                    FeeHead = r.FeeType != null
                        ? r.FeeType.FeeTypeName : "—",
                    FeeHeadCode = r.FeeType != null
                        ? r.FeeType.FeeTypeCode : "—",

                    PaymentMode = r.PaymentMode,
                    Amount = r.CreditAmount,
                    Remarks = r.Remarks,

                    IsReversed = r.ReversalLedgerId != null
                             || r.TransactionType == "Refund"
                })
                .OrderBy(r => r.ReceiptNo)
                .ThenBy(r => r.AdmissionNo)
                .ToListAsync();

            ViewData["AcademicYearId"] = academicYearId;
            ViewData["Date"] = date;
            ViewData["DayName"] = date.ToString("dd MMM yyyy");
            // Refund and reversed rows count toward this total the same as receipts, because the
            // query filters only on CreditAmount > 0.
            ViewData["DayTotal"] = data.Sum(x => x.Amount);
            return View(data);
        }
    }
}
