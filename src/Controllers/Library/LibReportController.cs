/*
 * Serves the library's read-only report pages: accession register, issue register, overdue list
 * and per-member issue history. Each report skips soft-deleted rows, projects them into anonymous
 * row objects and passes the list to the view as its model. The page title goes through ViewData,
 * and any filter value is echoed back through ViewBag. The fine and purchase actions run no query
 * and render a shared view with a fixed message.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Rendering;
using Microsoft.EntityFrameworkCore;
using zaldeTia.Data;

namespace zaldeTia.Controllers.Library;

public class LibReportController : LibraryBaseController
{
    private readonly ErpDbContext _context;
    public LibReportController(ErpDbContext context) { _context = context; }

    public async Task<IActionResult> AccessionRegister(string? status)
    {
        ViewData["PageTitle"] = "Accession Register";
        // Echoed back so the view can keep the chosen filter; a null or whitespace status applies
        // no filter and lists every status.
        ViewBag.Status = status;
        var query = _context.LibBookAccessions.Where(x=>!x.IsDeleted).Include(x=>x.BookTitle).Include(x=>x.Location).AsQueryable();
        if (!string.IsNullOrWhiteSpace(status)) query = query.Where(x=>x.Status == status);
        // A missing title or location becomes an empty string, so the view never gets null in
        // those columns; this register has no row cap.
        var rows = await query.OrderBy(x=>x.AccessionNumber).Select(x=>new { x.AccessionNumber, Title = x.BookTitle!=null ? x.BookTitle.Title : "", Location = x.Location!=null ? x.Location.LocationName : "", x.Condition, x.Status, x.AcquisitionDate, x.PurchaseCost }).ToListAsync();
        return View(rows);
    }

    public async Task<IActionResult> IssueRegister(string? status)
    {
        ViewData["PageTitle"] = "Issue Register";
        ViewBag.Status = status;
        var query = _context.LibBookIssues.Where(x=>!x.IsDeleted).Include(x=>x.Member).Include(x=>x.Accession).ThenInclude(x=>x!.BookTitle).AsQueryable();
        // The status must match exactly, so a value that differs in spelling or spacing returns no
        // rows.
        if (!string.IsNullOrWhiteSpace(status)) query = query.Where(x=>x.Status == status);
        // Sorted newest issue first and cut to 1000 after sorting, so once there are more issues
        // the oldest ones drop off the register.
        var rows = await query.OrderByDescending(x=>x.IssueDate).Select(x=>new { x.IssueDate, x.DueDate, x.ReturnDate, Member = x.Member!=null ? x.Member.MemberName : "", Book = x.Accession!=null && x.Accession.BookTitle!=null ? x.Accession.BookTitle.Title : "", x.Status, x.FineAmount }).Take(1000).ToListAsync();
        return View(rows);
    }

    public async Task<IActionResult> Overdue()
    {
        ViewData["PageTitle"] = "Overdue Report";
        // Captured once so the filter and the day count use the same instant, and due dates are
        // compared against UTC time.
        var now = DateTime.UtcNow;
        // Only unreturned issues already past due are listed, earliest due date first; Days keeps
        // whole days only, so an issue due 2 days 20 hours ago shows 2.
        var rows = await _context.LibBookIssues.Where(x=>!x.IsDeleted && x.ReturnDate == null && x.DueDate < now).Include(x=>x.Member).Include(x=>x.Accession).ThenInclude(x=>x!.BookTitle).OrderBy(x=>x.DueDate).Select(x=>new { x.IssueDate, x.DueDate, Member = x.Member!=null ? x.Member.MemberName : "", Book = x.Accession!=null && x.Accession.BookTitle!=null ? x.Accession.BookTitle.Title : "", x.Accession!.AccessionNumber, Days = (now - x.DueDate).Days }).ToListAsync();
        return View(rows);
    }

    public async Task<IActionResult> MemberHistory(int? memberId)
    {
        ViewData["PageTitle"] = "Member History";
        // Loaded before the memberId check so the picker is filled even on the first visit; a
        // member with no number shows as the name followed by a single space.
        ViewBag.Members = await _context.LibMembers.Where(x=>x.IsActive).OrderBy(x=>x.MemberName).Select(x=>new SelectListItem { Value = x.MemberId.ToString(), Text = x.MemberName + " " + (x.MemberNo ?? "") }).ToListAsync();
        // With no member chosen, an empty list goes to the view, so only the picker shows.
        if (memberId == null) return View(new List<dynamic>());
        // Lists every non-deleted issue for the member, newest first, with no row cap.
        var rows = await _context.LibBookIssues.Where(x=>!x.IsDeleted && x.MemberId == memberId).Include(x=>x.Accession).ThenInclude(x=>x!.BookTitle).OrderByDescending(x=>x.IssueDate).Select(x=>new { x.IssueDate, x.DueDate, x.ReturnDate, Book = x.Accession!=null && x.Accession.BookTitle!=null ? x.Accession.BookTitle.Title : "", x.Status, x.FineAmount }).ToListAsync();
        return View(rows);
    }

    public IActionResult Fine()
    {
        ViewData["PageTitle"] = "Fine Report";
        ViewBag.Message = "Fine transactions/reporting (collection/waiver) will be completed with LibFineTransaction. Use Overdue Books for dynamic overdue and estimated fines.";
        return View("~/Views/Shared/LibraryPending.cshtml");
    }
    public IActionResult Purchase()
    {
        ViewData["PageTitle"] = "Purchase Report";
        ViewBag.Message = "Purchase and receipt with configurable GST reporting will be available after purchase/receipt entities and workflow are finalized.";
        return View("~/Views/Shared/LibraryPending.cshtml");
    }
}
