namespace zaldeTia.ViewModels.School;

/// <summary>
/// Per-item stock totals of inward, distributed and balance quantities.
/// </summary>
public class SchStockSummaryVM
{
    public long ItemId { get; set; }
    public string ItemName { get; set; } = string.Empty;
    public decimal TotalInward { get; set; }
    public decimal TotalDistributed { get; set; }
    public decimal BalanceQty { get; set; }
}
