/*
 * Two private helpers feed the circulation screens from the book-issue table. One returns the ten
 * newest non-deleted loans to show beside the Issue form. The other fills the Return form's list
 * of open loans. Both run read-only queries and project straight into view models, so member,
 * accession and title are joined in the same database query.
 */
using Microsoft.AspNetCore.Mvc.Rendering;
using Microsoft.EntityFrameworkCore;
using zaldeTia.ViewModels.Library.Circulation;

namespace zaldeTia.Controllers.Library;

public partial class LibCirculationController
{
    /// <summary>
    /// The latest ten loans, newest first, listed beside the Issue form.
    /// </summary>
    private async Task<List<LibRecentIssueVM>> RecentIssues()
    {
        // Newest means the highest IssueId, not the latest IssueDate. AsNoTracking skips change
        // tracking because the rows are only displayed.
        return await _context.LibBookIssues
            .AsNoTracking()
            .Where(i => !i.IsDeleted)
            .OrderByDescending(i => i.IssueId)
            .Take(10)
            .Select(i => new LibRecentIssueVM
            {
                MemberNo = i.Member.MemberNo,
                MemberName = i.Member.MemberName,
                AccessionNumber = i.Accession.AccessionNumber,
                BookTitle = i.Accession.BookTitle.Title,
                IssueDate = i.IssueDate,
                DueDate = i.DueDate,
                Status = i.Status
            }).ToListAsync();
    }

    /// <summary>
    /// Fills the Return form's choice of open loans, keeping the posted one selected.
    /// </summary>
    private async Task PopulateReturn(LibReturnVM vm)
    {
        // Only rows whose Status is exactly "Open" are offered, sorted by accession number, with
        // the due date shown as dd-MMM-yyyy. Selected marks the entry whose id equals vm.IssueId,
        // so a redisplayed form keeps the same loan chosen.
        vm.OpenIssues = await _context.LibBookIssues
            .AsNoTracking()
            .Where(i => !i.IsDeleted && i.Status == "Open")
            .OrderBy(i => i.Accession.AccessionNumber)
            .Select(i => new SelectListItem
            {
                Value = i.IssueId.ToString(),
                Text = $"{i.Accession.AccessionNumber} - {i.Accession.BookTitle.Title} - " +
                       $"{i.Member.MemberNo} {i.Member.MemberName} (due {i.DueDate:dd-MMM-yyyy})",
                Selected = i.IssueId == vm.IssueId
            }).ToListAsync();
    }
}
