using System;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using zaldeTia.Data;

namespace zaldeTia.Controllers.Library
{
    /// <summary>
    /// Lists loans still marked ISSUED whose due date falls before today, with the fine each would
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
            var config = await _context.LibConfigs
                .AsNoTracking()
                .FirstOrDefaultAsync(x => !x.IsDeleted);

            // No undeleted config row means a zero rate, so every estimated fine shows as 0 rather
            // than failing.
            var finePerDay = config?.FinePerDay ?? 0m;
            // Today is taken in UTC, so near midnight local time a loan can count as overdue a day
            // early or late.
            var today = DateTime.UtcNow.Date;

            // Inner joins drop any issue whose copy, book or member row is missing, so such loans
            // never appear here.
            var overdueQuery = from i in _context.LibIssues.AsNoTracking()
                join bc in _context.LibBookCopies.AsNoTracking() on i.AccessionId equals bc.AccessionId
                join b in _context.LibBooks.AsNoTracking() on bc.BookId equals b.BookId
                join m in _context.LibMembers.AsNoTracking() on i.MemberId equals m.MemberId
                where !i.IsDeleted && i.Status == "ISSUED" && i.DueDate.Date < today
                orderby i.DueDate
                select new LibOverdueRowVM
                {
                    IssueId = i.IssueId,
                    MemberNo = m.MemberNo,
                    MemberName = m.FirstName + " " + m.LastName,
                    AccessionNumber = bc.AccessionNumber,
                    BookTitle = b.Title,
                    IssueDate = i.IssueDate,
                    DueDate = i.DueDate,
                    DaysOverdue = EF.Functions.DateDiffDay(i.DueDate.Date, today),
                    EstimatedFine = EF.Functions.DateDiffDay(i.DueDate.Date, today) * finePerDay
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
