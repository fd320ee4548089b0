using zaldeTia.Data;
using Microsoft.EntityFrameworkCore;

namespace zaldeTia.Services.School;

public class FeeTemplateService : IFeeTemplateService
{
    private readonly ErpDbContext _context;

    public FeeTemplateService(ErpDbContext context)
    {
        _context = context;
    }

    /// <summary>
    /// The active templates of the student's current class and academic year, global ones
    /// included. A student with no current class gets an empty list.
    /// </summary>
    public async Task<List<FeeTemplateDto>> GetTemplatesForStudentAsync(int studentId)
    {
        var current = await _context.SchStudentClasses
            .Where(x => x.StudentId == studentId && x.IsCurrent && x.IsActive)
            .Select(x => new { x.AcademicYearId, x.SchClassSection.ClassId })
            .FirstOrDefaultAsync();

        if (current == null)
            return new List<FeeTemplateDto>();

        return await _context.SchFeeTemplates
            .Where(x => x.AcademicYearId == current.AcademicYearId && x.IsActive &&
                        (x.IsGlobal || x.ClassId == current.ClassId))
            .OrderBy(x => x.TemplateName)
            .Select(x => new FeeTemplateDto
            {
                FeeTemplateId = x.FeeTemplateId,
                TemplateName = x.TemplateName
            })
            .ToListAsync();
    }

    /// <summary>
    /// Sums the template's active fee lines, as the debit applied from it does.
    /// </summary>
    public async Task<decimal> GetTotalAmountAsync(int templateId)
    {
        return await _context.SchFeeStructures
            .Where(x => x.TemplateId == templateId && x.IsActive)
            .SumAsync(x => x.Amount);
    }
}
