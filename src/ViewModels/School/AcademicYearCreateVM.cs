/*
 * Form model for an academic year's name, start and end dates, and active flag.
 */
using System.ComponentModel.DataAnnotations;

namespace zaldeTia.ViewModels.School;

public class AcademicYearCreateVM
{
    public int AcademicYearId { get; set; }
    public string AcademicYearName { get; set; } = string.Empty;
    /// <summary>
    /// Nullable with Required, so a date left out fails validation rather than falling back to a
    /// default DateTime.
    /// </summary>
    [Required]
    public DateTime? StartDate { get; set; }
    [Required]
    public DateTime? EndDate { get; set; }
    public bool IsActive { get; set; }
}
