namespace zaldeTia.ViewModels.School;

/// <summary>
/// Header of a stock inward entry, holding date, optional InvNo, supplier name, InvDt and remarks,
/// plus its line items.
/// </summary>
public class SchStkInwardCreateVM
{
    public long InwardId { get; set; }
    public DateTime InwardDate { get; set; }
    public string? InvNo { get; set; }
    public string? SupplierName { get; set; }
    public DateTime? InvDt { get; set; }
    public string? Remarks { get; set; }
    /// <summary>
    /// Starts empty, so an entry with no lines still binds.
    /// </summary>
    public List<SchStkInwardItemVM> Items { get; set; } = new();
}
