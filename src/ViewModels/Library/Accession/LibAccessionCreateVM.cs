/*
 * Form model for adding copies of one book title, with shared acquisition details and option lists
 * for the title and location dropdowns.
 */
using Microsoft.AspNetCore.Mvc.Rendering;

namespace zaldeTia.ViewModels.Library.Accession;

public class LibAccessionCreateVM
{
    public int BookTitleId { get; set; }
    public string? BookTitleName { get; set; }
    /// <summary>
    /// Defaults to 1, so an untouched form asks for a single copy.
    /// </summary>
    public int NumberOfCopies { get; set; } = 1;
    public DateTime? AcquisitionDate { get; set; }
    public decimal? PurchaseCost { get; set; }
    public string? Condition { get; set; }
    public int? LocationId { get; set; }
    public string? Notes { get; set; }
    public List<SelectListItem> BookTitles { get; set; } = new();
    public List<SelectListItem> Locations { get; set; } = new();
}
