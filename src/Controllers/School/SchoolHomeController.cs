/*
 * Serves the school area's landing page, rendering the default Index view with no model.
 */
using zaldeTia.Data;
using Microsoft.AspNetCore.Mvc;

namespace zaldeTia.Controllers.School
{
    public class SchoolHomeController : BaseSchoolController
    {
        private readonly ErpDbContext _context;

        public SchoolHomeController(ErpDbContext context)
        {
            _context = context;
        }

        public async Task<IActionResult> Index()
        {
            return View();
        }
    }
}
