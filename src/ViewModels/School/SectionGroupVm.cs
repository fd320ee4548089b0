/*
 * Groups one section's name, its total outstanding and a SelectList of its students.
 */
using Microsoft.AspNetCore.Mvc.Rendering;

namespace zaldeTia.ViewModels.School;

public class SectionGroupVm
{
    public string SectionName { get; set; } = string.Empty;
    public decimal TotalOutstanding { get; set; }
    public SelectList? Students { get; set; }
}
