/*
 * One item row of a stock template, with item id, name and quantity.
 */
namespace zaldeTia.ViewModels.School;

public class StockTemplateItemRowVM
{
    public long StockTemplateItemId { get; set; }
    public long ItemId { get; set; }
    public string ItemName { get; set; } = string.Empty;
    public decimal Quantity { get; set; }
}
