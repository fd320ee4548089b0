/*
 * Lists, creates and deletes the rows that tie a teacher to a subject for one class section, all
 * through the injected database context. Index turns each mapping into readable teacher, subject,
 * class and section names by joining five tables. Create uses LoadDropdowns to fill the three
 * select lists, both when the form is first shown and when a posted mapping is rejected. Create
 * refuses a teacher, subject and class section triple that already exists, so this controller
 * stores each combination at most once.
 */
using zaldeTia.Data.Tables.School;
using zaldeTia.ViewModels.School;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Rendering;
using Microsoft.EntityFrameworkCore;
using zaldeTia.Data;

namespace zaldeTia.Controllers.School
{
    public class SchSubjectTeacherMappingController : BaseSchoolController
    {
        private readonly ErpDbContext _context;

        public SchSubjectTeacherMappingController(ErpDbContext context)
        {
            _context = context;
        }

        /// <summary>
        /// Shows list of all subject-teacher mappings with optional search.
        /// </summary>
        public async Task<IActionResult> Index(string search)
        {
            // Base query with joins
            var query = from st in _context.SchSubjectTeachers
                        join t in _context.SchTeachers on st.TeacherId equals t.TeacherId
                        join s in _context.SchSubjects on st.SubjectId equals s.SubjectId
                        join cs in _context.SchClassSections on st.ClassSectionId equals cs.ClassSectionId
                        join c in _context.SchClasses on cs.ClassId equals c.ClassId
                        join sec in _context.SchSections on cs.SectionId equals sec.SectionId
                        select new
                        {
                            // The mapping id is kept next to the display names so that each listed
                            // row can be sent to Delete.
                            st.SubjectTeacherId,
                            TeacherName = t.TeacherName,
                            SubjectName = s.SubjectName,
                            ClassName = c.ClassName,
                            SectionName = sec.SectionName
                        };

            // Apply search filter on teacher name or subject name
            if (!string.IsNullOrWhiteSpace(search))
            {
                // The filter is added to the query before it runs, so the database does the
                // matching, using its own comparison rules. A row is kept when the term appears
                // anywhere in either the teacher name or the subject name.
                query = query.Where(x => x.TeacherName.Contains(search) || x.SubjectName.Contains(search));
            }

            // The query runs only here. Every join is an inner join, so a mapping is left out of
            // the list when its teacher, subject, class section, class or section row is absent.
            var mappings = await query.ToListAsync();

            return View(mappings);
        }

        /// <summary>
        /// Deletes a subject-teacher mapping.
        /// </summary>
        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> Delete(int id)
        {
            // An id with no matching row ends in a 404, and nothing is removed.
            var mapping = await _context.SchSubjectTeachers.FirstOrDefaultAsync(x => x.SubjectTeacherId == id);
            if (mapping == null)
                return NotFound();

            // Remove only marks the tracked entity. The row is deleted when SaveChangesAsync runs.
            _context.SchSubjectTeachers.Remove(mapping);
            await _context.SaveChangesAsync();

            TempData["SuccessMessage"] = "Mapping deleted successfully.";
            // Redirecting after the post means that refreshing the page does not send the delete
            // again.
            return RedirectToAction(nameof(Index));
        }

        // ==================== Create (single) ====================
        public async Task<IActionResult> Create()
        {
            var model = new SchSubjectTeacherVM();
            await LoadDropdowns(model);
            return View(model);
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> Create(SchSubjectTeacherVM vm)
        {
            // Only an exact match on all three ids counts as a duplicate. The same teacher and
            // subject can still be mapped to a different class section.
            if (await _context.SchSubjectTeachers
                .AnyAsync(x => x.TeacherId == vm.TeacherId
                            && x.SubjectId == vm.SubjectId
                            && x.ClassSectionId == vm.ClassSectionId))
            {
                TempData["Error"] = "Mapping already exists";
                // The select lists are filled only by LoadDropdowns, so it must run again before
                // the form is shown with the posted values.
                await LoadDropdowns(vm);
                return View(vm);
            }

            var entity = new SchSubjectTeacher
            {
                TeacherId = vm.TeacherId,
                SubjectId = vm.SubjectId,
                ClassSectionId = vm.ClassSectionId
            };

            _context.SchSubjectTeachers.Add(entity);
            await _context.SaveChangesAsync();

            TempData["Success"] = "Mapping created successfully.";
            return RedirectToAction(nameof(Index));
        }

        private async Task LoadDropdowns(SchSubjectTeacherVM vm)
        {
            vm.Teachers = await _context.SchTeachers.Select(x => new SelectListItem
            {
                Value = x.TeacherId.ToString(),
                Text = x.TeacherName
            }).ToListAsync();

            vm.Subjects = await _context.SchSubjects.Select(x => new SelectListItem
            {
                Value = x.SubjectId.ToString(),
                Text = x.SubjectName
            }).ToListAsync();

            // Each class section is labelled with its class and section names, so class "5" with
            // section "A" shows as "5 - A". The option value is the ClassSectionId as a string.
            vm.ClassSections = await _context.SchClassSections
                .Join(_context.SchClasses,
                      cs => cs.ClassId,
                      c => c.ClassId,
                      (cs, c) => new { cs, c })
                .Join(_context.SchSections,
                      h => h.cs.SectionId,
                      s => s.SectionId,
                      (h, s) => new SelectListItem
                      {
                          Value = h.cs.ClassSectionId.ToString(),
                          Text = h.c.ClassName + " - " + s.SectionName
                      })
                .ToListAsync();
        }
    }
}
