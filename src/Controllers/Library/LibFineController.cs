/*
 * Builds the overdue-issue dashboard. It reads the per-day fine rate from the LIB_FINE_PER_DAY
 * configuration row and lists open, non-deleted issues past their due date, along with their
 * member details.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using zaldeTia.Data;

namespace zaldeTia.Controllers.Library
{
    public class LibFineController : LibraryBaseController
    {
        private readonly ErpDbContext _context;
        public LibFineController(ErpDbContext context) { _context = context; }

        // ── Fine Dashboard — live overdue + fine calculation ────────
        public async Task<IActionResult> Index()
        {
            var finePerDayCfg = await _context.LibConfigs
                .FirstOrDefaultAsync(x => x.ConfigKey == "LIB_FINE_PER_DAY" && !x.IsDeleted);
            // Stays 0 when the configuration row is missing or its value does not parse, since
            // TryParse writes 0 on failure.
            decimal finePerDay = 0;
            if (finePerDayCfg != null)
                decimal.TryParse(finePerDayCfg.ConfigValue, out finePerDay);

            var today = DateTime.UtcNow.Date;
            var overdueIssues = await _context.LibBookIssues
                .Where(x => x.Status == "Open" && x.DueDate.Date < today && !x.IsDeleted)
                .Select(x => new { IssueRefNo = x.IssueId, x.Member.MemberName, x.Member.MemberType, MemberCode = x.Member.MemberNo, x.DueDate, x.TotalDaysOverdue, x.FineAmount })
                .OrderByDescending(x => x.TotalDaysOverdue)
                .ToListAsync();

            ViewBag.FinePerDay = finePerDay;
            return View(overdueIssues);
        }
    }
}
