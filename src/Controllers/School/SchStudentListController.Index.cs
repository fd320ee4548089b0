/*
 * Builds the student list page model in one pass. It loads the active academic years newest first,
 * settles the year filter, fills the three dropdowns, then counts and pages the matching class
 * rows. The same filtered query feeds both the total count and the page fetch, so the page number
 * is clamped against the real total before any rows are read.
 */
using zaldeTia.ViewModels.School;
using Microsoft.AspNetCore.Mvc.Rendering;
using Microsoft.EntityFrameworkCore;

namespace zaldeTia.Controllers.School
{
    public partial class SchStudentListController
    {
        /// <summary>
        /// Fills the year, class and section lists and one page of the students whose current,
        /// active class row matches the filters. With no year chosen, the latest active year is
        /// used; a missing class or section leaves that filter off.
        /// </summary>
        private async Task<StudentListIndexVM> BuildIndexVM(
            int? academicYearId,
            int? classId,
            int? sectionId,
            int page,
            int pageSize)
        {
            // A page below 1 would give a negative Skip, and a page size below 1 would give a zero
            // or negative divisor further down. They fall back to page 1 and 10 rows.
            if (page < 1) page = 1;
            if (pageSize < 1) pageSize = 10;

            var years = await _context.SchAcademicYears
                .Where(x => x.IsActive)
                .OrderByDescending(x => x.StartDate)
                .ToListAsync();
            // The years are sorted by StartDate descending, so the first one is the latest active
            // year. With no active years the id stays null.
            academicYearId ??= years.FirstOrDefault()?.AcademicYearId;

            var vm = new StudentListIndexVM
            {
                AcademicYearId = academicYearId,
                ClassId = classId,
                SectionId = sectionId,
                PageSize = pageSize
            };

            // The fourth argument preselects the resolved year, including a defaulted one, so the
            // dropdown shows the year actually being filtered.
            vm.AcademicYearList = new SelectList(years, "AcademicYearId", "AcademicYearName", academicYearId);

            vm.ClassList = new SelectList(
                await _context.SchClasses
                    .Where(x => x.IsActive && !x.IsDeleted)
                    .OrderBy(x => x.DisplayOrder)
                    .ToListAsync(),
                "ClassId", "ClassName", classId);

            // With a class chosen, only its sections are offered.
            vm.SectionList = new SelectList(
                await _context.SchClassSections
                    .Where(x => !x.IsDeleted && (classId == null || x.ClassId == classId))
                    .Select(x => new { x.SectionId, x.SchSection.SectionName, x.SchSection.DisplayOrder })
                    .Distinct()
                    .OrderBy(x => x.DisplayOrder)
                    .ToListAsync(),
                "SectionId", "SectionName", sectionId);

            // Only a student's current and active class row counts, and soft-deleted students are
            // dropped. The class and section filters are added only when they are given.
            var query = _context.SchStudentClasses
                .Where(sc => sc.IsCurrent
                          && sc.IsActive
                          && !sc.SchStudent.IsDeleted
                          && sc.AcademicYearId == academicYearId);

            if (classId != null)
                query = query.Where(sc => sc.SchClassSection.ClassId == classId);

            if (sectionId != null)
                query = query.Where(sc => sc.SchClassSection.SectionId == sectionId);

            vm.TotalRecords = await query.CountAsync();
            // Example: 23 matches with a page size of 10 give Ceiling(2.3) = 3 pages; zero matches
            // give 0 pages.
            vm.TotalPages = (int)Math.Ceiling((double)vm.TotalRecords / pageSize);

            // A page past the end, such as page 5 of 3, is pulled back to the last page. With no
            // matches the requested page is kept, and the fetch returns an empty list.
            if (page > vm.TotalPages && vm.TotalPages > 0)
                page = vm.TotalPages;
            vm.Page = page;

            // Sorting by class display order, then section display order, then name gives Skip and
            // Take a fixed order, so pages neither overlap nor skip rows. Null text fields become
            // empty strings. Status comes from the student's own IsActive flag, not from the class
            // row.
            vm.Students = await query
                .OrderBy(sc => sc.SchClassSection.SchClass.DisplayOrder)
                .ThenBy(sc => sc.SchClassSection.SchSection.DisplayOrder)
                .ThenBy(sc => sc.SchStudent.StudentName)
                .Skip((page - 1) * pageSize)
                .Take(pageSize)
                .Select(sc => new StudentListRowVM
                {
                    StudentId = sc.StudentId,
                    RegnNo = sc.SchStudent.RegnNo ?? "",
                    StudentName = sc.SchStudent.StudentName ?? "",
                    Gender = sc.SchStudent.Gender ?? "",
                    FatherName = sc.SchStudent.FatherName ?? "",
                    FatherContact = sc.SchStudent.FatherContact ?? "",
                    ClassName = sc.SchClassSection.SchClass.ClassName ?? "",
                    SectionName = sc.SchClassSection.SchSection.SectionName,
                    Status = sc.SchStudent.IsActive ? "Active" : "Inactive"
                })
                .ToListAsync();

            return vm;
        }
    }
}
