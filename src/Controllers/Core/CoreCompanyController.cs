/*
 * Lets a single company profile be viewed and saved. The GET Index shows the first CoreCompany
 * row, or a blank one when none exists. The POST Index inserts the posted model when the table is
 * empty, or otherwise copies the posted fields onto the existing row. It then saves and redirects
 * back with a success message in TempData.
 */
using zaldeTia.Data;                        // ✅ REQUIRED
using zaldeTia.Data.Tables.Core;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;

namespace zaldeTia.Controllers.Core
{
    public class CoreCompanyController : Controller
    {
        private readonly ErpDbContext _context;

        public CoreCompanyController(ErpDbContext context)
        {
            _context = context;
        }

        public async Task<IActionResult> Index()
        {
            // Only the first row is read, with no ordering, so the table is treated as holding one
            // profile. A blank CoreCompany lets the same view serve first-time entry.
            var company = await _context.CoreCompanies.FirstOrDefaultAsync();
            return View(company ?? new CoreCompany());
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> Index(CoreCompany model)
        {
            if (!ModelState.IsValid)
                return View(model);

            var company = await _context.CoreCompanies.FirstOrDefaultAsync();

            if (company == null)
            {
                // When no row exists, the bound model itself is inserted. Otherwise only the
                // fields listed below change on the tracked row, so any other column keeps its
                // stored value.
                _context.CoreCompanies.Add(model);
            }
            else
            {
                // 🔥 EDIT MODE
                company.CompanyName = model.CompanyName;
                company.Address01 = model.Address01;
                company.Address02 = model.Address02;
                company.Address03 = model.Address03;
                company.City = model.City;
                company.State = model.State;
                company.Pincode = model.Pincode;
                company.MobileNo = model.MobileNo;
                company.LandLineNo = model.LandLineNo;
                company.CompRegnNo = model.CompRegnNo;
                company.EmailId = model.EmailId;
                company.Website = model.Website;
                company.PanNo = model.PanNo;
                company.GSTNo = model.GSTNo;

                // ✅ NO need to call Update()
            }

            await _context.SaveChangesAsync();

            TempData["Success"] = "Company profile saved successfully.";
            // Redirecting after the save means a browser refresh repeats the GET, not the POST.
            return RedirectToAction("Index");
        }
    }
}
