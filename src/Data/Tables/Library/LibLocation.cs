/*
 * A shelf location for book copies, named by LocationName, with optional code, rack and shelf.
 * LibBookAccession refers to it through a nullable LocationId.
 */
namespace zaldeTia.Data.Tables.Library;

public class LibLocation
{
    public int LocationId { get; set; }
    public string? LocationCode { get; set; }
    public string LocationName { get; set; } = string.Empty;
    public string? Rack { get; set; }
    public string? Shelf { get; set; }
    public string? Description { get; set; }
    public bool IsActive { get; set; }
    public bool IsDeleted { get; set; }
    public DateTime? UpdatedAt { get; set; }
    public DateTime? DeletedOn { get; set; }
}
