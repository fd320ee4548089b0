/*
 * Searches book copies by a text term and a status, and returns at most 300 availability rows to
 * the view as LibSearchRowVM objects. The text term matches the accession number, barcode, title
 * or ISBN as a substring, while the status must match exactly. When both are given, a copy must
 * pass both filters.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using zaldeTia.Data;

namespace zaldeTia.Controllers.Library;

public class LibSearchController : LibraryBaseController
{
    private readonly ErpDbContext _context;
    public LibSearchController(ErpDbContext context) { _context = context; }

    public async Task<IActionResult> Index(string? q, string? status)
    {
        ViewData["PageTitle"]="Book Search / Availability";
        ViewBag.Query=q; ViewBag.Status=status;
        // With neither a term nor a status the database is not queried and an empty list is shown,
        // so an empty form never lists the whole collection.
        if(string.IsNullOrWhiteSpace(q) && string.IsNullOrWhiteSpace(status)) return View(new List<LibSearchRowVM>());

        var query=_context.LibBookAccessions
            .Where(x=>!x.IsDeleted)
            .Include(x=>x.BookTitle).ThenInclude(t=>t.Category)
            .Include(x=>x.Location)
            .AsQueryable();

        // A copy matches if any of the four fields contains q; a null barcode or ISBN just makes
        // that branch false.
        if(!string.IsNullOrWhiteSpace(q))
            query=query.Where(x=>x.AccessionNumber.Contains(q)
                || (x.BarcodeValue!=null && x.BarcodeValue.Contains(q))
                || x.BookTitle.Title.Contains(q)
                || (x.BookTitle.ISBN!=null && x.BookTitle.ISBN.Contains(q)));
        if(!string.IsNullOrWhiteSpace(status))
            query=query.Where(x=>x.Status==status);

        // Sorting comes before Take, so the 300 rows returned are the first ones by title and then
        // accession number.
        var rows=await query
            .OrderBy(x=>x.BookTitle.Title).ThenBy(x=>x.AccessionNumber)
            .Take(300)
            .Select(x=>new LibSearchRowVM{
                AccessionNumber=x.AccessionNumber,
                Title=x.BookTitle!=null?x.BookTitle.Title:"",
                ISBN=x.BookTitle!=null?x.BookTitle.ISBN:null,
                Category=x.BookTitle!=null && x.BookTitle.Category!=null?x.BookTitle.Category.CategoryName:null,
                Location=x.Location!=null?x.Location.LocationName:null,
                Status=x.Status,
                Condition=x.Condition
            }).ToListAsync();

        return View(rows);
    }
}

/// <summary>
/// Flat row for the search view; the empty-string defaults keep the non-nullable columns from being
/// null when a row is built outside the query.
/// </summary>
public class LibSearchRowVM
{
    public string AccessionNumber { get; set; } = "";
    public string Title { get; set; } = "";
    public string? ISBN { get; set; }
    public string? Category { get; set; }
    public string? Location { get; set; }
    public string Status { get; set; } = "";
    public string Condition { get; set; } = "";
}
