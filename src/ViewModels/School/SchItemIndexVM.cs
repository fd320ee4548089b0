namespace zaldeTia.ViewModels.School;

/// <summary>
/// Item listing row with category and unit names, OpStock as a decimal quantity, and status text.
/// </summary>
public class SchItemIndexVM
{
    public long ItemId { get; set; }
    public string ItemName { get; set; } = string.Empty;
    public string Category { get; set; } = string.Empty;
    public string UnitName { get; set; } = string.Empty;
    public decimal OpStock { get; set; }
    public string Status { get; set; } = string.Empty;
}
