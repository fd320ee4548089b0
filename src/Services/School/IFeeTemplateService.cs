/*
 * Lists fee templates for a student and totals one template's amount.
 */
namespace zaldeTia.Services.School;

public interface IFeeTemplateService
{
    Task<List<FeeTemplateDto>> GetTemplatesForStudentAsync(int studentId);
    Task<decimal> GetTotalAmountAsync(int templateId);
}
