/*
 * A named stock template for a class and academic year. Its item quantities are held in
 * SchStockTemplateItem rows.
 */
namespace zaldeTia.Data.Tables.School;

public class SchStockTemplate
{
    public long StockTemplateId { get; set; }
    public string TemplateName { get; set; } = string.Empty;
    public int AcademicYearId { get; set; }
    public int ClassId { get; set; }
    public string? Remarks { get; set; }
    public bool IsActive { get; set; }
    public DateTime CreatedOn { get; set; }
}
