/*
 * A subject with a name, an optional code, a display order and a deleted flag, but no active flag.
 */
namespace zaldeTia.Data.Tables.School;

public class SchSubject
{
    public int SubjectId { get; set; }
    public string SubjectName { get; set; } = string.Empty;
    public string? SubjectCode { get; set; }
    public int DisplayOrder { get; set; }
    public bool IsDeleted { get; set; }
}
