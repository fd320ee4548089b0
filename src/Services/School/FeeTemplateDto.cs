/*
 * Pairs a fee template id with its name; TemplateName starts empty rather than null.
 */
namespace zaldeTia.Services.School;

public class FeeTemplateDto
{
    public int FeeTemplateId { get; set; }
    public string TemplateName { get; set; } = string.Empty;
}
