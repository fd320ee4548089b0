/*
 * The header of a stock inward entry, with date, supplier invoice details and creator. Items
 * starts empty and holds its lines.
 */
namespace zaldeTia.Data.Tables.School;

public class SchStkInward
{
    public long InwardId { get; set; }
    public DateTime InwardDate { get; set; }
    public string? InvNo { get; set; }
    public string? SupplierName { get; set; }
    public DateTime? InvDt { get; set; }
    public string? Remarks { get; set; }
    public int CreatedBy { get; set; }
    public ICollection<SchStkInwardIt> Items { get; set; } = new List<SchStkInwardIt>();
}
