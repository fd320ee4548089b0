/*
 * Header posted to start a stock distribution; year and class are nullable so [Required] flags a
 * missing choice instead of taking 0.
 */
using System.ComponentModel.DataAnnotations;

namespace zaldeTia.ViewModels.School;

public class StockDistributionCreateVM
{
    public DateTime DistributionDate { get; set; }

    [Required]
    public int? AcademicYearId { get; set; }

    [Required]
    public int? ClassId { get; set; }

    public long? StockTemplateId { get; set; }
    public string? Remarks { get; set; }
}
