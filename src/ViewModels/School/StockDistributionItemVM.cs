/*
 * One item line of a distribution: quantity issued and quantity available.
 */
namespace zaldeTia.ViewModels.School;

public class StockDistributionItemVM
{
    public long ItemId { get; set; }
    public string? ItemName { get; set; }
    public decimal Quantity { get; set; }
    public decimal AvailableQty { get; set; }
}
