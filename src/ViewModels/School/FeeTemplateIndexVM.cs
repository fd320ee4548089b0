namespace zaldeTia.ViewModels.School;

/// <summary>
/// Fee template listing row with class name, template name and default flag.
/// </summary>
public class FeeTemplateIndexVM
{
    public int FeeTemplateId { get; set; }
    public string ClassName { get; set; } = string.Empty;
    public string TemplateName { get; set; } = string.Empty;
    public bool IsDefault { get; set; }
}
