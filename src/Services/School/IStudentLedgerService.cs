/*
 * Applies fee templates to a student's ledger and deletes ledger entries, tagged with the acting
 * user.
 */
namespace zaldeTia.Services.School;

public interface IStudentLedgerService
{
    Task ApplyFeeTemplateToStudentAsync(
        int studentId,
        int templateId,
        int userId);

    Task DeleteLedgerAsync(long ledgerId, int userId);
}
