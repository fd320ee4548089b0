/*
 * The quantity of one item within a stock template, linked through StockTemplateId and ItemId.
 */
namespace zaldeTia.Data.Tables.School;

public class SchStockTemplateItem
{
    public long StockTemplateItemId { get; set; }
    public long StockTemplateId { get; set; }
    public long ItemId { get; set; }
    public decimal Quantity { get; set; }
    public SchItem Item { get; set; } = null!;
}
