/*
 * An item name and quantity shown on a distribution's detail page.
 */
namespace zaldeTia.ViewModels.School;

public class StockDistributionViewItemVM
{
    public string? ItemName { get; set; }
    public decimal Quantity { get; set; }
}
