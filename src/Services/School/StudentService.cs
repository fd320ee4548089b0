/*
 * Finds up to ten students whose name, registration number or either parent's contact contains a
 * search term. Each result uses the father's contact as its phone number. It also gives the class
 * and section from the student's current class assignment.
 */
using zaldeTia.Data;
using Microsoft.EntityFrameworkCore;

namespace zaldeTia.Services.School
{
    /// <summary>
    /// A flat search result. Its strings default to empty, and the query below also turns nulls
    /// into empty strings.
    /// </summary>
    public class StudentSearchDto
    {
        public int StudentId { get; set; }
        public string StudentName { get; set; } = string.Empty;
        public string RegistrationNo { get; set; } = string.Empty;
        public string PhoneNo { get; set; } = string.Empty;
        public string ClassName { get; set; } = string.Empty;
        public string SectionName { get; set; } = string.Empty;
    }

    public class StudentService : IStudentService
    {
        private readonly ErpDbContext _context;

        public StudentService(ErpDbContext context)
        {
            _context = context;
        }

        /// <summary>
        /// ClassName and SectionName come from the first current class row, or are empty when the
        /// student has none.
        /// </summary>
        public async Task<List<StudentSearchDto>> SearchAsync(string term)
        {
            // Blank or whitespace-only input returns an empty list without querying.
            if (string.IsNullOrWhiteSpace(term))
                return new List<StudentSearchDto>();

            // Because the term is trimmed first, " 123 " matches the same rows as "123", using the
            // pattern %123%.
            term = term.Trim();

            // Matches the text anywhere in name, registration number or contact numbers
            return await _context.SchStudents
                .Where(s =>
                    EF.Functions.Like(s.StudentName, $"%{term}%") ||
                    EF.Functions.Like(s.RegnNo, $"%{term}%") ||
                    EF.Functions.Like(s.FatherContact, $"%{term}%") ||
                    EF.Functions.Like(s.MotherContact, $"%{term}%")
                )
                .Select(s => new StudentSearchDto
                {
                    StudentId = s.StudentId,
                    StudentName = s.StudentName ?? "",
                    RegistrationNo = s.RegnNo ?? "",
                    PhoneNo = s.FatherContact ?? "",
                    ClassName = s.SchStudentClasses.Where(sc => sc.IsCurrent).Select(sc => sc.SchClassSection.SchClass.ClassName).FirstOrDefault() ?? "",
                    SectionName = s.SchStudentClasses.Where(sc => sc.IsCurrent).Select(sc => sc.SchClassSection.SchSection.SectionName).FirstOrDefault() ?? ""
                })
                .Take(10) // Limit the result count to keep the browser responsive
                .ToListAsync();
        }
    }
}
