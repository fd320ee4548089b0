/*
 * Searches students by a text term, returning StudentSearchDto matches.
 */
namespace zaldeTia.Services.School;

public interface IStudentService
{
    Task<List<StudentSearchDto>> SearchAsync(string term);
}
