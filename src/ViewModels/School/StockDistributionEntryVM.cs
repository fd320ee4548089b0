/*
 * A stock distribution being entered: its header fields plus one line per item, with the quantity
 * beside the stock available.
 */
namespace zaldeTia.ViewModels.School;

public class StockDistributionEntryVM
{
    public DateTime DistributionDate { get; set; }
    public int AcademicYearId { get; set; }
    public int ClassId { get; set; }
    public long? StockTemplateId { get; set; }
    public string? Remarks { get; set; }
    public List<StockDistributionItemVM> Items { get; set; } = new();
}
