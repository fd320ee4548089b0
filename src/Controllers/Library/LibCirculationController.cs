/*
 * Handles lending and taking back library copies: the issue and return posts each run their checks
 * and writes inside one serializable transaction, wrapped in the context's execution strategy.
 * Issue checks that the member is active and not expired, enforces a per-member limit of open
 * loans, and requires the copy to be Available. It then writes an Open issue row and marks the
 * copy Issued. Return closes an Open issue, records a return row, and sets the copy's status from
 * the reported condition. Any failure thrown inside the transaction is caught and shown as an
 * error message on the same view.
 */
using zaldeTia.Data;
using zaldeTia.Data.Tables.Library;
using zaldeTia.ViewModels.Library.Circulation;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Rendering;
using Microsoft.EntityFrameworkCore;

namespace zaldeTia.Controllers.Library;

/// <summary>
/// Circulation: Book Issue, Book Return, Book Renewal.
/// </summary>
public partial class LibCirculationController : LibraryBaseController
{
    /// <summary>
    /// Database context supplied by dependency injection and used by every action and helper in
    /// this controller.
    /// </summary>
    private readonly ErpDbContext _context;

    public LibCirculationController(ErpDbContext context)
    {
        _context = context;
    }

    // =========================================================================
    // ISSUE
    // =========================================================================
    [HttpGet]
    public async Task<IActionResult> Issue()
    {
        ViewData["PageTitle"] = "Book Issue";
        var vm = new LibIssueCreateVM { IssueDate = DateTime.Today };
        await PopulateIssue(vm);
        ViewBag.RecentIssues = await RecentIssues();
        return View(vm);
    }

    [HttpPost]
    [ValidateAntiForgeryToken]
    public async Task<IActionResult> Issue(LibIssueCreateVM vm)
    {
        // The dropdowns are filled before the validation check, so an invalid post re-renders with
        // its lists and keeps the posted choices selected.
        await PopulateIssue(vm);
        ViewBag.RecentIssues = await RecentIssues();
        if (!ModelState.IsValid) return View(vm);

        // User-started transactions must run inside the execution strategy's delegate, so that a
        // retrying strategy can replay the transaction and its checks as one unit.
        var strategy = _context.Database.CreateExecutionStrategy();
        try
        {
            await strategy.ExecuteAsync(async () =>
            {
                // Serializable isolation makes the limit count and the availability checks
                // conflict with a concurrent issue of the same copy or member, so two requests
                // cannot both pass before either commits.
                await using var tx = await _context.Database.BeginTransactionAsync(
                    System.Data.IsolationLevel.Serializable);

                var member = await _context.LibMembers.FirstOrDefaultAsync(m =>
                    m.MemberId == vm.MemberId && !m.IsDeleted && m.Status == "Active");
                if (member == null) throw new InvalidOperationException("Active member not found.");
                // Only the date part is compared, so a member whose ValidTo is today can still
                // borrow.
                if (member.ValidTo.HasValue && member.ValidTo.Value.Date < DateTime.Today)
                    throw new InvalidOperationException("Member validity has expired.");

                // ---- Issue limit ------------------------------------------------
                var loanDaysCfg = await _context.LibConfigs
                    .FirstOrDefaultAsync(c => c.ConfigKey == "Issue.DefaultLoanDays");
                var maxBooksCfg = await _context.LibConfigs
                    .FirstOrDefaultAsync(c => c.ConfigKey == "Issue.MaxBooksPerMember");

                // int.TryParse writes 0 to loanDays when the config row is missing or not numeric;
                // the next line puts 14 in its place.
                int.TryParse(loanDaysCfg?.ConfigValue, out var loanDays);
                if (loanDays <= 0) loanDays = 14;

                // The member's own limit wins; otherwise a positive config value is used, else 3.
                // For example, a null member limit with config "5" gives 5, and a missing config
                // gives 3.
                int maxBooks = member.MaxIssueLimit ?? 3;
                int.TryParse(maxBooksCfg?.ConfigValue, out var cfgMax);
                if (member.MaxIssueLimit == null && cfgMax > 0) maxBooks = cfgMax;

                // Only Open issues count toward the limit. With maxBooks 3 and three open loans,
                // the fourth request is refused.
                int openCount = await _context.LibBookIssues.CountAsync(i =>
                    !i.IsDeleted && i.MemberId == vm.MemberId && i.Status == "Open");
                if (openCount >= maxBooks)
                    throw new InvalidOperationException($"Issue limit reached ({maxBooks}).");

                // ---- Accession must be Available (copy lock) ---------------------
                var accession = await _context.LibBookAccessions.FirstOrDefaultAsync(a =>
                    a.AccessionId == vm.AccessionId && !a.IsDeleted);
                if (accession == null)
                    throw new InvalidOperationException("Accession not found.");
                if (accession.Status != "Available")
                    throw new InvalidOperationException($"Copy is not available (Status: {accession.Status}).");

                // extra guard: accession already present in an open issue
                bool copyIssued = await _context.LibBookIssues.AnyAsync(i =>
                    !i.IsDeleted && i.AccessionId == vm.AccessionId && i.Status == "Open");
                if (copyIssued)
                    throw new InvalidOperationException("This copy already has an open issue.");

                // An explicit due date from the form is kept; otherwise loanDays is added, e.g. an
                // issue on the 1st with 14 loan days is due on the 15th.
                var dueDate = vm.DueDate ?? vm.IssueDate.AddDays(loanDays);

                _context.LibBookIssues.Add(new LibBookIssue
                {
                    AccessionId = vm.AccessionId,
                    MemberId = vm.MemberId,
                    IssueDate = vm.IssueDate,
                    DueDate = dueDate,
                    IssuedBy = int.TryParse(HttpContext.Session.GetString("UserId"), out var uid) ? uid : null,
                    Status = "Open",
                    Remarks = vm.Remarks,
                    IsActive = true
                });

                // LOCK the copy
                accession.Status = "Issued";
                // The new issue row and the copy's Issued status are saved in one SaveChanges and
                // committed together, so neither is stored without the other.
                accession.UpdatedAt = DateTime.UtcNow;

                await _context.SaveChangesAsync();
                await tx.CommitAsync();
            });

            TempData["Success"] = "Book issued successfully.";
            // On success this redirects back to the empty form instead of rendering, so a browser
            // refresh does not re-post the issue.
            return RedirectToAction(nameof(Issue));
        }
        catch (Exception ex)
        {
            // Both validation exceptions thrown above and database errors, such as a serialization
            // conflict, end up here and appear as their message.
            TempData["Error"] = "Issue failed: " + ex.Message;
            return View(vm);
        }
    }

    // =========================================================================
    // RETURN
    // =========================================================================
    [HttpGet]
    public async Task<IActionResult> Return()
    {
        ViewData["PageTitle"] = "Book Return";
        var vm = new LibReturnVM { ReturnDate = DateTime.Today };
        await PopulateReturn(vm);
        return View(vm);
    }

    [HttpPost]
    [ValidateAntiForgeryToken]
    public async Task<IActionResult> Return(LibReturnVM vm)
    {
        await PopulateReturn(vm);
        // PopulateReturn runs before the validity check so the form can be re-shown with its lists
        // after a failed post.
        if (!ModelState.IsValid) return View(vm);

        var strategy = _context.Database.CreateExecutionStrategy();
        try
        {
            await strategy.ExecuteAsync(async () =>
            {
                await using var tx = await _context.Database.BeginTransactionAsync(
                    System.Data.IsolationLevel.Serializable);

                var issue = await _context.LibBookIssues
                    .Include(i => i.Accession)
                    .FirstOrDefaultAsync(i => i.IssueId == vm.IssueId && !i.IsDeleted);

                // A missing, deleted or already Returned issue gives the same message.
                if (issue == null || issue.Status != "Open")
                    throw new InvalidOperationException("Open issue not found.");

                // This guards against a return row that already exists even though the issue still
                // reads Open.
                bool alreadyReturned = await _context.LibBookReturns.AnyAsync(r =>
                    r.IssueId == issue.IssueId && !r.IsDeleted);
                if (alreadyReturned)
                    throw new InvalidOperationException("This issue is already returned.");

                _context.LibBookReturns.Add(new LibBookReturn
                {
                    IssueId = issue.IssueId,
                    ReturnDate = vm.ReturnDate,
                    ConditionOnReturn = string.IsNullOrWhiteSpace(vm.ConditionOnReturn) ? "Good" : vm.ConditionOnReturn,
                    ReceivedBy = int.TryParse(HttpContext.Session.GetString("UserId"), out var uid) ? uid : null,
                    Remarks = vm.Remarks,
                    IsActive = true
                });

                issue.Status = "Returned";   // keep IssueId for history
                issue.ReturnDate = vm.ReturnDate;
                issue.UpdatedAt = DateTime.UtcNow;

                // UNLOCK the copy → back to circulation shelf
                if (issue.Accession != null)
                {
                    // Only "Lost" or "Damaged" take the copy out of circulation; any other value,
                    // such as "Worn", sets it back to Available.
                    issue.Accession.Status = (vm.ConditionOnReturn == "Lost" || vm.ConditionOnReturn == "Damaged")
                        ? vm.ConditionOnReturn : "Available";
                    // The raw form value is used here, so a null condition leaves the copy's
                    // recorded Condition unchanged.
                    issue.Accession.Condition = vm.ConditionOnReturn ?? issue.Accession.Condition;
                    issue.Accession.UpdatedAt = DateTime.UtcNow;
                }

                // The return row, the closed issue and the copy's new status are saved and
                // committed as one unit.
                await _context.SaveChangesAsync();
                await tx.CommitAsync();
            });

            TempData["Success"] = "Book returned successfully. Availability updated.";
            return RedirectToAction(nameof(Return));
        }
        catch (Exception ex)
        {
            TempData["Error"] = "Return failed: " + ex.Message;
            return View(vm);
        }
    }

    [HttpGet]
    public IActionResult Renewal()
    {
        // The renewal page renders without a model and performs no database work in this action.
        ViewData["PageTitle"] = "Book Renewal";
        return View();
    }

    // ---------------------------------------------------------------- helpers

    private async Task PopulateIssue(LibIssueCreateVM vm)
    {
        // Only active, non-deleted members are offered. Each item shows "MemberNo - MemberName"
        // and is marked selected when it matches the posted member.
        vm.Members = await _context.LibMembers
            .Where(m => !m.IsDeleted && m.Status == "Active")
            .OrderBy(m => m.MemberName)
            .Select(m => new SelectListItem
            {
                Value = m.MemberId.ToString(),
                Text = $"{m.MemberNo} - {m.MemberName}",
                Selected = m.MemberId == vm.MemberId
            }).ToListAsync();

        // Only non-deleted copies with status Available are listed, ordered by accession number. A
        // copy with no linked title is shown with "Unknown Title".
        vm.AvailableAccessions = await _context.LibBookAccessions
            .Where(a => !a.IsDeleted && a.Status == "Available")
            .Include(a => a.BookTitle)
            .OrderBy(a => a.AccessionNumber)
            .Select(a => new SelectListItem
            {
                Value = a.AccessionId.ToString(),
                Text = $"{a.AccessionNumber} - " +
                       (a.BookTitle != null ? a.BookTitle.Title : "Unknown Title"),
                Selected = a.AccessionId == vm.AccessionId
            }).ToListAsync();
    }
}
