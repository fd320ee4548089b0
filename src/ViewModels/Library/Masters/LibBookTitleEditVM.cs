/*
 * Form model for editing a book title: descriptive fields, optional category and publisher ids,
 * and the dropdown lists those ids are picked from.
 */
using Microsoft.AspNetCore.Mvc.Rendering;

namespace zaldeTia.ViewModels.Library.Masters;

public class LibBookTitleEditVM
{
    public int BookTitleId { get; set; }
    public string Title { get; set; } = string.Empty;
    public string? Subtitle { get; set; }
    public string? ISBN { get; set; }
    public string? Edition { get; set; }
    public string? Language { get; set; }
    /// <summary>
    /// Nullable, so a title with no known year binds as null rather than 0.
    /// </summary>
    public int? PublicationYear { get; set; }
    /// <summary>
    /// Both ids are nullable, so a title can be bound with no category or publisher chosen.
    /// </summary>
    public int? CategoryId { get; set; }
    public int? PublisherId { get; set; }
    public string? Description { get; set; }
    public bool IsActive { get; set; }
    public List<SelectListItem> Categories { get; set; } = new();
    public List<SelectListItem> Publishers { get; set; } = new();
}
