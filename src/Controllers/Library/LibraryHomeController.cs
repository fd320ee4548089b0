/*
 * Builds the library dashboard from counts and sums over titles, members, issues, returns and
 * publishers, each awaited in turn on the same context. It then adds a recent-activity list merged
 * from the latest issues and returns. Every query skips soft-deleted rows of its own table and
 * reads without tracking.
 */
using zaldeTia.Data;
using zaldeTia.ViewModels.Library;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;

namespace zaldeTia.Controllers.Library
{
    public class LibraryHomeController : LibraryBaseController
    {
        private readonly ErpDbContext _context;

        public LibraryHomeController(ErpDbContext context)
        {
            _context = context;
        }

        public async Task<IActionResult> Index()
        {
            // This is the UTC calendar date. An issue or return date matches only when its date
            // part equals it, and overdue means a due date before it.
            var today = DateTime.UtcNow.Date;

            // TotalFinesCollected is a count of undeleted issues with a positive FineAmount, not a
            // money total, while TotalDuesAmount sums FineAmount over those same issues.
            // TotalPublications repeats the TotalBooks count of undeleted titles.
            var model = new LibraryDashboardVM
            {
                TotalBooks = await _context.LibBookTitles.AsNoTracking().CountAsync(x => !x.IsDeleted),
                ActiveMembers = await _context.LibMembers.AsNoTracking().CountAsync(x => !x.IsDeleted && x.Status == "Active"),
                BooksIssuedToday = await _context.LibBookIssues.AsNoTracking().CountAsync(x => !x.IsDeleted && x.IssueDate.Date == today),
                BooksReturnedToday = await _context.LibBookReturns.AsNoTracking().CountAsync(x => !x.IsDeleted && x.ReturnDate.Date == today),
                OverdueIssues = await _context.LibBookIssues.AsNoTracking().CountAsync(x => !x.IsDeleted && x.Status == "Open" && x.DueDate.Date < today),
                TotalFinesCollected = await _context.LibBookIssues.AsNoTracking().Where(x => x.FineAmount > 0)
                    .CountAsync(x => !x.IsDeleted),
                TotalDuesAmount = await _context.LibBookIssues.AsNoTracking().Where(x => x.FineAmount > 0 && !x.IsDeleted)
                    .SumAsync(x => x.FineAmount),
                TotalPublishers = await _context.LibPublishers.AsNoTracking().CountAsync(x => !x.IsDeleted),
                TotalPublications = await _context.LibBookTitles.AsNoTracking()
                    .CountAsync(x => !x.IsDeleted)
            };

            // The Member, Accession and BookTitle navigations are translated into joins, and at
            // most the eight newest issues are taken.
            var recentIssues = await _context.LibBookIssues.AsNoTracking()
                .Where(x => !x.IsDeleted)
                .OrderByDescending(x => x.IssueDate)
                .Take(8)
                .Select(x => new LibraryRecentActivityVM
                {
                    Transaction = "Issue",
                    MemberNo = x.Member.MemberNo,
                    Accession = x.Accession.AccessionNumber,
                    BookTitle = x.Accession.BookTitle.Title,
                    ActivityDate = x.IssueDate
                })
                .ToListAsync();

            var recentReturns = await _context.LibBookReturns.AsNoTracking()
                .Where(x => !x.IsDeleted)
                .OrderByDescending(x => x.ReturnDate)
                .Take(8)
                .Select(x => new LibraryRecentActivityVM
                {
                    Transaction = "Return",
                    MemberNo = x.Issue.Member.MemberNo,
                    Accession = x.Issue.Accession.AccessionNumber,
                    BookTitle = x.Issue.Accession.BookTitle.Title,
                    ActivityDate = x.ReturnDate
                })
                .ToListAsync();

            // Both lists are merged in memory, so at most sixteen candidates are sorted and the
            // twelve newest kept, with no more than eight of either kind. For example, eight
            // issues and three returns give eleven rows. The sort is stable, so on equal dates
            // issues stay ahead of returns.
            model.RecentActivity = recentIssues
                .Concat(recentReturns)
                .OrderByDescending(x => x.ActivityDate)
                .Take(12)
                .ToList();

            return View(model);
        }
    }
}
