/*
 * One line of a stock inward: the quantity and rate of one item. Both navigations are null until
 * loaded.
 */
namespace zaldeTia.Data.Tables.School;

public class SchStkInwardIt
{
    public long InwardItId { get; set; }
    public long InwardId { get; set; }
    public long ItemId { get; set; }
    public decimal Qty { get; set; }
    public decimal Rate { get; set; }
    public string? Remarks { get; set; }
    public SchStkInward Inward { get; set; } = null!;
    public SchItem Item { get; set; } = null!;
}
