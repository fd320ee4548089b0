namespace zaldeTia.ViewModels.School;

/// <summary>
/// Links a class to a section by their ids and gives the pair a display order.
/// </summary>
public class ClassSectionCreateVM
{
    public int ClassId { get; set; }
    public int SectionId { get; set; }
    public int DisplayOrder { get; set; }
}
