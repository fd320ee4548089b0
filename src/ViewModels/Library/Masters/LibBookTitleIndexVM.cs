/*
 * One row of the title listing, with category and publisher names in place of ids and the title's
 * total and available copy counts.
 */
namespace zaldeTia.ViewModels.Library.Masters;

public class LibBookTitleIndexVM
{
    public int BookTitleId { get; set; }
    public string Title { get; set; } = string.Empty;
    public string? ISBN { get; set; }
    public string? CategoryName { get; set; }
    public string? PublisherName { get; set; }
    public string? Language { get; set; }
    public int TotalCopies { get; set; }
    public int AvailableCopies { get; set; }
    public bool IsActive { get; set; }
}
