/*
 * The quantity of one item within a stock distribution. Its navigations are declared non-null but
 * start as null.
 */
namespace zaldeTia.Data.Tables.School;

public class SchStockDistributionItem
{
    public long StockDistributionItemId { get; set; }
    public long StockDistributionId { get; set; }
    public long ItemId { get; set; }
    public decimal Quantity { get; set; }
    public SchStockDistribution StockDistribution { get; set; } = null!;
    public SchItem Item { get; set; } = null!;
}
