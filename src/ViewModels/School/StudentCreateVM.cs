/*
 * Holds a student's admission form: personal, parent, guardian, address and identity details, an
 * uploaded photo, and the year, class-section and section chosen for enrolment. The three
 * SelectListItem lists carry the dropdown options for those choices, while the chosen ids are
 * plain ints.
 */
using Microsoft.AspNetCore.Mvc.Rendering;

namespace zaldeTia.ViewModels.School;

public class StudentCreateVM
{
    public int StudentId { get; set; }
    public string RegnNo { get; set; } = string.Empty;
    public string StudentName { get; set; } = string.Empty;
    public DateTime? DateOfBirth { get; set; }
    public string? Gender { get; set; }
    public string? BloodGroup { get; set; }

    public string? FatherName { get; set; }
    public string? FatherContact { get; set; }
    public string? FatherOccupation { get; set; }

    public string? MotherName { get; set; }
    public string? MotherContact { get; set; }
    public string? MotherOccupation { get; set; }

    public string? GuardianName { get; set; }
    public string? GuardianContact { get; set; }

    public string? Address01 { get; set; }
    public string? Address02 { get; set; }
    public string? City { get; set; }
    public string? Pincode { get; set; }

    public string? EmailId { get; set; }
    public string? AadhaarNo { get; set; }

    public string? Religion { get; set; }
    public string? Caste { get; set; }
    public string? Category { get; set; }
    public string? SiblingDetails { get; set; }

    /// <summary>
    /// Bound from a multipart upload; null when the form posts no file.
    /// </summary>
    public IFormFile? Photo { get; set; }
    public bool IsActive { get; set; }

    public int AcademicYearId { get; set; }
    public int ClassSectionId { get; set; }
    public int SectionId { get; set; }

    /// <summary>
    /// Start empty so a view can loop over them before the controller fills them.
    /// </summary>
    public List<SelectListItem> AcademicYears { get; set; } = new();
    public List<SelectListItem> ClassSectionList { get; set; } = new();
    public List<SelectListItem> SectionList { get; set; } = new();
}
