/*
 * A staging row for one imported student, grouped with its upload by BatchId. Class, section and
 * academic year are named by text rather than by id.
 */
namespace zaldeTia.Data.Tables.School;

public class SchStudentImportTemp
{
    public int ImportTempId { get; set; }
    public Guid BatchId { get; set; }
    /// <summary>
    /// The empty-string defaults match the NOT NULL text columns the migration creates, so an unset
    /// field saves as an empty string.
    /// </summary>
    public string RegnNo { get; set; } = string.Empty;
    public string StudentName { get; set; } = string.Empty;
    public string Gender { get; set; } = string.Empty;
    public DateTime? DateOfBirth { get; set; }
    public string ClassName { get; set; } = string.Empty;
    public string SectionName { get; set; } = string.Empty;
    public string AcademicYear { get; set; } = string.Empty;
    public string FatherContact { get; set; } = string.Empty;
    public string FatherName { get; set; } = string.Empty;
    public string MotherName { get; set; } = string.Empty;
    public string GuardianName { get; set; } = string.Empty;
    public string Address01 { get; set; } = string.Empty;
    public string City { get; set; } = string.Empty;
    public string Pincode { get; set; } = string.Empty;
    /// <summary>
    /// IsValid and ErrorMessage hold the outcome of checking the row; ErrorMessage is capped at
    /// 1000 characters.
    /// </summary>
    public bool IsValid { get; set; }
    public string? ErrorMessage { get; set; }
    public string? UserCreated { get; set; }
}
