/*
 * Lists class–section pairings with search and paging, and creates new pairings between a class
 * and a section. Both actions skip rows flagged IsDeleted. Index filters on the related class and
 * section names and returns a PagedResult. The Create form offers only active, non-deleted classes
 * and sections, and its post refuses a pairing that already exists among live rows.
 */
using zaldeTia.Data;
using zaldeTia.Data.Tables.School;
using zaldeTia.ViewModels.Core;
using zaldeTia.ViewModels.School;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Rendering;
using Microsoft.EntityFrameworkCore;


namespace zaldeTia.Controllers.School
{
    public class SchClassSectionController : BaseSchoolController
    {
        private readonly ErpDbContext _context;

        public SchClassSectionController(ErpDbContext context)
        {
            _context = context;
        }

        #region INDEX

        public async Task<IActionResult> Index(
            string search,
            int page = 1,
            int pageSize = 15)
        {
            if (page < 1) page = 1;

            var query = _context.SchClassSections
                .Where(x => !x.IsDeleted);

            if (!string.IsNullOrWhiteSpace(search))
            {
                // The search term matches a substring of either the class name or the section name
                // through the navigation properties.
                query = query.Where(x =>
                    x.SchClass.ClassName.Contains(search) ||
                    x.SchSection.SectionName.Contains(search));
            }

            int totalRecords = await query.CountAsync();

            // Example: 31 matching rows with pageSize 15 give ceil(2.07) = 3 pages, so a requested
            // page 5 is clamped to 3. That page skips 30 rows and shows the last one. With no
            // matches totalPages is 0, the page stays as requested, and the list comes back empty.
            int totalPages = (int)Math.Ceiling(
                (double)totalRecords / pageSize);

            if (page > totalPages && totalPages > 0)
                page = totalPages;

            // Ordering comes before Skip/Take so each page is a consistent slice by DisplayOrder.
            // The projection runs inside the query, so only the mapped columns are read.
            var items = await query
                .OrderBy(x => x.DisplayOrder)
                .Skip((page - 1) * pageSize)
                .Take(pageSize)
                .Select(x => new ClassSectionIndexVM
                {
                    ClassSectionId = x.ClassSectionId,
                    ClassName = x.SchClass.ClassName ?? "",
                    SectionName = x.SchSection.SectionName,
                    DisplayOrder = x.DisplayOrder,
                    Status = x.IsActive ? "Active" : "Inactive"
                })
                .ToListAsync();

            var result = new PagedResult<ClassSectionIndexVM>
            {
                Items = items,
                Page = page,
                PageSize = pageSize,
                TotalRecords = totalRecords
            };

            ViewBag.Search = search;

            return View(result);
        }

        #endregion

        #region CREATE

        public IActionResult Create()
        {
            // Ids serve as option values and names as display text.
            ViewBag.Classes = new SelectList(
                _context.SchClasses
                    .Where(x => x.IsActive && !x.IsDeleted),
                "ClassId",
                "ClassName");

            ViewBag.Sections = new SelectList(
                _context.SchSections
                    .Where(x => x.IsActive && !x.IsDeleted),
                "SectionId",
                "SectionName");

            return View(new ClassSectionCreateVM());
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> Create(ClassSectionCreateVM vm)
        {
            if (!ModelState.IsValid)
                return View(vm);

            // A pairing counts as a duplicate only when both ClassId and SectionId match a live
            // row. Soft-deleted pairings do not block recreating it.
            bool exists = await _context.SchClassSections
                .AnyAsync(x =>
                    x.ClassId == vm.ClassId &&
                    x.SectionId == vm.SectionId &&
                    !x.IsDeleted);

            if (exists)
            {
                // The empty key attaches the error to the model as a whole rather than to one
                // field. The form is then rendered again instead of redirecting.
                ModelState.AddModelError("",
                    "This Class–Section mapping already exists.");
                return View(vm);
            }

            // FirstAsync looks up by id alone and throws if no row has that id. The loaded class
            // and section are set as the new entity's navigation properties.
            var schClass = await _context.SchClasses
                .FirstAsync(x => x.ClassId == vm.ClassId);

            var section = await _context.SchSections
                .FirstAsync(x => x.SectionId == vm.SectionId);

            // New pairings get IsActive true. The form supplies only the two ids and DisplayOrder.
            var entity = new SchClassSection
            {
                ClassId = vm.ClassId,
                SectionId = vm.SectionId,
                DisplayOrder = vm.DisplayOrder,
                SchClass = schClass,
                SchSection = section,
                IsActive = true
            };

            _context.SchClassSections.Add(entity);
            await _context.SaveChangesAsync();

            return RedirectToAction(nameof(Index));
        }

        #endregion
    }
}
