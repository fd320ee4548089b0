namespace zaldeTia.ViewModels.School;

/// <summary>
/// One inward line: item id, decimal quantity and rate, and optional remarks.
/// </summary>
public class SchStkInwardItemVM
{
    public long ItemId { get; set; }
    public decimal Qty { get; set; }
    public decimal Rate { get; set; }
    public string? Remarks { get; set; }
}
