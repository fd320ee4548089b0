/*
 * Hands stock to a class for an academic year on a given date, optionally following a stock
 * template. Its item lines are SchStockDistributionItem rows.
 */
namespace zaldeTia.Data.Tables.School;

public class SchStockDistribution
{
    public long StockDistributionId { get; set; }
    public int AcademicYearId { get; set; }
    public int ClassId { get; set; }
    public long? StockTemplateId { get; set; }
    public DateTime DistributionDate { get; set; }
    public string? Remarks { get; set; }
    public bool IsActive { get; set; }
    public SchAcademicYear AcademicYear { get; set; } = null!;
    public SchClass Class { get; set; } = null!;
    public SchStockTemplate? StockTemplate { get; set; }
}
