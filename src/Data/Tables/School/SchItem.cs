/*
 * A stock item with text category and unit, an opening stock quantity and an active flag that
 * defaults to true.
 */
namespace zaldeTia.Data.Tables.School;

public class SchItem
{
    public long ItemId { get; set; }
    public string? ItemName { get; set; }
    public string? Category { get; set; }
    public string? UnitName { get; set; }
    public decimal OpStock { get; set; }
    public bool IsActive { get; set; } = true;
}
