/*
 * Shows the student list page, passing optional academic year, class and section filters plus
 * paging to BuildIndexVM and rendering the model it builds.
 */
using zaldeTia.Data;
using zaldeTia.ViewModels.School;
using Microsoft.AspNetCore.Mvc;

namespace zaldeTia.Controllers.School
{
    public partial class SchStudentListController : BaseSchoolController
    {
        private readonly ErpDbContext _context;

        public SchStudentListController(ErpDbContext context)
        {
            _context = context;
        }

        // ==========================================================
        // INDEX
        // ==========================================================

        public async Task<IActionResult> Index(
            int? academicYearId,
            int? classId,
            int? sectionId,
            int page = 1,
            int pageSize = 10)
        {
            // Filters absent from the request arrive as null and are passed on unchanged. Paging
            // defaults to page 1 with 10 rows.
            var vm = await BuildIndexVM(
                academicYearId,
                classId,
                sectionId,
                page,
                pageSize
            );

            return View(vm);
        }
    }
}
