/*
 * One row of a copy listing: accession number, title, optional location name, condition and status
 * as text, and optional acquisition date and cost.
 */
namespace zaldeTia.ViewModels.Library.Accession;

public class LibAccessionIndexVM
{
    public int AccessionId { get; set; }
    public string AccessionNumber { get; set; } = string.Empty;
    public string Title { get; set; } = string.Empty;
    public string? LocationName { get; set; }
    public string Condition { get; set; } = string.Empty;
    public string Status { get; set; } = string.Empty;
    public DateTime? AcquisitionDate { get; set; }
    public decimal? PurchaseCost { get; set; }
}
