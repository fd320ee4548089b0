using System.Linq;
using Microsoft.AspNetCore.Mvc;
using zaldeTia.Data;

namespace zaldeTia.Controllers
{
    public class CoreCompanyController : Controller
    {
        private readonly ApplicationDbContext _context;

        public CoreCompanyController(ApplicationDbContext context)
        {
            _context = context;
        }

        /// <summary>
        /// With an empty table, the view receives a null model.
        /// </summary>
        public IActionResult Index()
        {
            var company = _context.CoreCompany.FirstOrDefault();

            return View(company);
        }
    }
}
