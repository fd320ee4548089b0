/*
 * Pairs a student with the fee template to apply as a debit.
 */
namespace zaldeTia.ViewModels.School;

public class StudentDebitVm
{
    public int StudentId { get; set; }
    public int TemplateId { get; set; }
}
