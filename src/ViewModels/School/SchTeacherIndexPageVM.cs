namespace zaldeTia.ViewModels.School;

/// <summary>
/// One page of the teacher listing, carrying the current page, total page count and search text.
/// </summary>
public class SchTeacherIndexPageVM
{
    public List<SchTeacherIndexVM> Teachers { get; set; } = new();
    public int CurrentPage { get; set; }
    public int TotalPages { get; set; }
    public string? Search { get; set; }
}
