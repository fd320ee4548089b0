/*
 * Read-only detail of one stock distribution: header with year, class and template names resolved,
 * followed by its item lines as name and quantity.
 */
namespace zaldeTia.ViewModels.School;

public class StockDistributionViewVM
{
    public long StockDistributionId { get; set; }
    public DateTime DistributionDate { get; set; }
    public string AcademicYearName { get; set; } = string.Empty;
    public string ClassName { get; set; } = string.Empty;
    public string TemplateName { get; set; } = string.Empty;
    public string? Remarks { get; set; }
    public List<StockDistributionViewItemVM> Items { get; set; } = new();
}
