/*
 * Builds the overdue-loans page by reading a per-day fine rate from library configuration, then
 * querying open, undeleted issues whose due date is before today and joining each one to its
 * accession, title and member. Rows come back oldest due date first as LibOverdueRowVM, and
 * nothing is written.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using zaldeTia.Data;

namespace zaldeTia.Controllers.Library
{
    /// <summary>
    /// Lists loans still open whose due date falls before today, with the fine each would
    /// carry if settled today.
    /// </summary>
    public class LibOverdueController : LibraryBaseController
    {
        private readonly ErpDbContext _context;

        public LibOverdueController(ErpDbContext context)
        {
            _context = context;
        }

        public async Task<IActionResult> Index()
        {
            // If several undeleted rows share this key, FirstOrDefaultAsync takes whichever one
            // the database returns first, since no order is given.
            var config = await _context.LibConfigs
                .AsNoTracking()
                .FirstOrDefaultAsync(x => x.ConfigKey == "LIB_FINE_PER_DAY" && !x.IsDeleted);

            // No undeleted LIB_FINE_PER_DAY row, or a value that does not parse, means a zero rate,
            // so every estimated fine shows as 0 rather than failing.
            var finePerDay = decimal.TryParse(config?.ConfigValue, out var rate) ? rate : 0m;
            // Both the filter and the day counts compare this UTC calendar date with the date part
            // of DueDate, so a loan due today is not yet overdue.
            var today = DateTime.UtcNow.Date;

            // Inner joins leave out any issue whose accession, title or member row is missing.
            // Example: a loan due seven days before today gives DaysOverdue 7, and with a rate of
            // 2.50 an EstimatedFine of 17.50.
            var overdueQuery = from i in _context.LibBookIssues.AsNoTracking()
                join bc in _context.LibBookAccessions.AsNoTracking() on i.AccessionId equals bc.AccessionId
                join b in _context.LibBookTitles.AsNoTracking() on bc.BookTitleId equals b.BookTitleId
                join m in _context.LibMembers.AsNoTracking() on i.MemberId equals m.MemberId
                where !i.IsDeleted && i.Status == "Open" && i.DueDate.Date < today
                orderby i.DueDate
                select new LibOverdueRowVM
                {
                    IssueId = i.IssueId,
                    MemberNo = m.MemberNo,
                    MemberName = m.MemberName,
                    AccessionNumber = bc.AccessionNumber,
                    BookTitle = b.Title,
                    IssueDate = i.IssueDate,
                    DueDate = i.DueDate,
                    DaysOverdue = (today - i.DueDate.Date).Days,
                    EstimatedFine = (today - i.DueDate.Date).Days * finePerDay
                };

            var rows = await overdueQuery.ToListAsync();
            return View(rows);
        }
    }

    public class LibOverdueRowVM
    {
        public int IssueId { get; set; }
        public string MemberNo { get; set; } = "";
        public string MemberName { get; set; } = "";
        public string AccessionNumber { get; set; } = "";
        public string BookTitle { get; set; } = "";
        public DateTime IssueDate { get; set; }
        public DateTime DueDate { get; set; }
        public int DaysOverdue { get; set; }
        public decimal EstimatedFine { get; set; }
    }
}
