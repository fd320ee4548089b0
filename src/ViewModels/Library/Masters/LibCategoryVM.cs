namespace zaldeTia.ViewModels.Library.Masters;

/// <summary>
/// Book category shape: id, name, and whether it is active.
/// </summary>
public class LibCategoryVM
{
    public int CategoryId { get; set; }
    public string CategoryName { get; set; } = string.Empty;
    public bool IsActive { get; set; }
}
