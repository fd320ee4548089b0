/*
 * Shelving location with optional code, rack, shelf and description; only LocationName is
 * non-nullable, and it starts empty.
 */
namespace zaldeTia.ViewModels.Library.Masters;

public class LibLocationVM
{
    public int LocationId { get; set; }
    public string? LocationCode { get; set; }
    public string LocationName { get; set; } = string.Empty;
    public string? Rack { get; set; }
    public string? Shelf { get; set; }
    public string? Description { get; set; }
    public bool IsActive { get; set; }
}
