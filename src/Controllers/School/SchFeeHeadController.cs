/*
 * Manages fee heads: it lists the non-deleted ones with paging and a name search, creates and
 * edits them with a duplicate-name check among non-deleted rows, and removes them. Every action
 * reads and writes through the injected context. Successful posts store a message in TempData and
 * redirect to Index. A failed post re-renders its form and refills ViewBag.RecurringTypes first.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using zaldeTia.Data;
using zaldeTia.Data.Tables.School;
using zaldeTia.ViewModels.Core;
using zaldeTia.ViewModels.School;

namespace zaldeTia.Controllers.School
{
    public class SchFeeHeadController : BaseSchoolController
    {
        /// <summary>
        /// Injected database context that every action queries and saves through.
        /// </summary>
        private readonly ErpDbContext _context;

        public SchFeeHeadController(ErpDbContext context)
        {
            _context = context;
        }

        /// <summary>
        /// Example: with 45 matches and pageSize 20, totalPages is 3, since 2.25 rounds up. A
        /// request for page 5 is clamped to 3, so it skips 40 rows and returns the last 5. With no
        /// matches, totalPages is 0, the page number is left as requested, and the list comes back
        /// empty.
        /// </summary>
        public async Task<IActionResult> Index(int page = 1, int pageSize = 20,
    string search = null)
        {
            if (page < 1) page = 1;

            // The search narrows the non-deleted query, and the count below runs on that same
            // query, so TotalRecords agrees with the items that can be paged.
            var query = _context.SchFeeHeads.Where(x => !x.IsDeleted);
            if (!string.IsNullOrWhiteSpace(search))
                query = query.Where(x => x.FeeHeadName.Contains(search));

            var totalRecords = await query.CountAsync();
            var totalPages = (int)Math.Ceiling(totalRecords / (double)pageSize);
            if (page > totalPages && totalPages > 0) page = totalPages;

            // Ordering by DisplayOrder before Skip and Take makes each page a slice of that order.
            var items = await query
                .OrderBy(x => x.DisplayOrder)
                .Skip((page - 1) * pageSize)
                .Take(pageSize)
                .Select(x => new FeeHeadIndexVM
                {
                    FeeHeadId = x.FeeHeadId,
                    FeeHeadName = x.FeeHeadName,
                    IsRefundable = x.IsRefundable,
                    RecurringType = x.RecurringType,
                    DisplayOrder = x.DisplayOrder
                })
                .ToListAsync();

            var result = new PagedResult<FeeHeadIndexVM>
            {
                Items = items,
                Page = page,
                PageSize = pageSize,
                TotalRecords = totalRecords
            };

            // The search text goes back to the view along with the paged result.
            ViewBag.Search = search;
            return View(result);
        }

        public IActionResult Create()
        {
            // The billing frequency options are repeated in every branch that renders the Create
            // or Edit view, so a change here must be made in all of them.
            ViewBag.RecurringTypes = new string[] { "On Demand", "Monthly",
        "Quarterly", "Half Yearly", "Yearly" };
            return View(new FeeHeadCreateVM());
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> Create(FeeHeadCreateVM vm)
        {
            // The form reads its frequency options only from ViewBag, so each re-render of the
            // view must set them again.
            if (!ModelState.IsValid)
            {
                ViewBag.RecurringTypes = new string[] { "On Demand", "Monthly",
        "Quarterly", "Half Yearly", "Yearly" };
                return View(vm);
            }

            // Names must be unique only among non-deleted heads, so a deleted head with the same
            // name does not block creation.
            bool exists = await _context.SchFeeHeads.AnyAsync(x =>
                            x.FeeHeadName == vm.FeeHeadName && !x.IsDeleted);
            if (exists)
            {
                TempData["Error"] = "Fee Head already exists !";
                ViewBag.RecurringTypes = new string[] { "On Demand", "Monthly",
        "Quarterly", "Half Yearly", "Yearly" };
                return View(vm);
            }

            // New heads always start active, whatever the form held.
            _context.SchFeeHeads.Add(new SchFeeHead
            {
                FeeHeadName = vm.FeeHeadName,
                Description = vm.Description,
                IsRefundable = vm.IsRefundable,
                RecurringType = vm.RecurringType,
                DisplayOrder = vm.DisplayOrder,
                IsActive = true
            });
            await _context.SaveChangesAsync();
            TempData["Success"] = "Fee Head Created successfully.";
            return RedirectToAction("Index");
        }

        public async Task<IActionResult> Edit(int id)
        {
            // FindAsync looks up by key only, with no IsDeleted filter.
            var entity = await _context.SchFeeHeads.FindAsync(id);
            if (entity == null) return NotFound();

            var model = new FeeHeadCreateVM
            {
                FeeHeadId = entity.FeeHeadId,
                FeeHeadName = entity.FeeHeadName ?? "",
                Description = entity.Description,
                RecurringType = entity.RecurringType ?? "",
                IsRefundable = entity.IsRefundable,
                DisplayOrder = entity.DisplayOrder,
                IsActive = entity.IsActive
            };
            ViewData["PageTitle"] = "Edit Fee Head";
            ViewBag.RecurringTypes = new string[] { "On Demand", "Monthly",
        "Quarterly", "Half Yearly", "Yearly" };
            return View(model);
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> Edit(FeeHeadCreateVM vm)
        {
            if (!ModelState.IsValid)
            {
                ViewBag.RecurringTypes = new string[] { "On Demand", "Monthly",
        "Quarterly", "Half Yearly", "Yearly" };
                return View(vm);
            }

            // The head being edited is left out of the check, so saving it with its own name
            // passes. This check runs before the entity is loaded, so an unknown id with a unique
            // name reaches the NotFound below.
            if (await _context.SchFeeHeads.AnyAsync(x =>
                            x.FeeHeadName == vm.FeeHeadName && !x.IsDeleted && x.FeeHeadId != vm.FeeHeadId))
            {
                TempData["Error"] = "Fee Head already exists !";
                ViewBag.RecurringTypes = new string[] { "On Demand", "Monthly",
        "Quarterly", "Half Yearly", "Yearly" };
                return View(vm);
            }

            var entity = await _context.SchFeeHeads.FindAsync(vm.FeeHeadId);
            if (entity == null) return NotFound();

            // These edits go onto the tracked entity, and SaveChangesAsync writes them without an
            // explicit Update call.
            entity.FeeHeadName = vm.FeeHeadName;
            entity.Description = vm.Description;
            entity.RecurringType = vm.RecurringType;
            entity.IsRefundable = vm.IsRefundable;
            entity.DisplayOrder = vm.DisplayOrder;
            entity.IsActive = vm.IsActive;
            await _context.SaveChangesAsync();
            TempData["Success"] = "Fee Head Updated successfully.";
            return RedirectToAction("Index");
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> Delete(int id)
        {
            // A missing id gives 404. Otherwise the entity is marked for removal, and the change
            // is saved before the redirect.
            var entity = await _context.SchFeeHeads.FindAsync(id);
            if (entity == null) return NotFound();
            _context.SchFeeHeads.Remove(entity);
            await _context.SaveChangesAsync();
            TempData["Info"] = "Fee Head Deleted successfully.";
            return RedirectToAction("Index");
        }

    }
}
