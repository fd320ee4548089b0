/*
 * Author record holding id, name, optional remarks and an active flag.
 */
namespace zaldeTia.ViewModels.Library.Masters;

public class LibAuthorVM
{
    public int AuthorId { get; set; }
    public string AuthorName { get; set; } = string.Empty;
    public string? Remarks { get; set; }
    public bool IsActive { get; set; }
}
